/*
 * Declares three application contexts, Bedside, Viewer and Service, valued 0, 1 and 2.
 */
namespace CfmShared.Environment
{
    public enum ECfmApplicationContext : int { Bedside, Viewer, Service }
}
