/*
 * Defines a non-generic ICollection of location elements, indexed by position for reading and
 * replacing, or by name for reading only, with separate create, add and remove operations.
 */
namespace CfmShared.LocationConfiguration
{
    #region Strict namespaces
    using System.Collections;
    #endregion

    public interface ICfmLocationConfigurationElements : ICollection
    {
        ICfmLocationConfigurationElement this[int index] { get; set; }
        
        ICfmLocationConfigurationElement this[string name] { get; }

        ICfmLocationConfigurationElement Create();

        void Add(ICfmLocationConfigurationElement newElement);

        void Remove(ICfmLocationConfigurationElement element);
    }
}
