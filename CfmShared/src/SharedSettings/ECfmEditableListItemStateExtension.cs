/*
 * Maps an editable list item's state to a short suffix for a list entry: nothing for unchanged, "
 * (*)" for changed, " (+)" for new and " (!)" for a validation error. Any other value also yields
 * an empty string, so the result is never null.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CfmShared.SharedSettings
{
    public static class ECfmEditableListItemStateExtension
    {
        public static String ToListString(this ECfmEditableListItemState item)
        {
            String result = String.Empty;

            switch (item)
            {
                case ECfmEditableListItemState.Unchanged:
                    result = String.Empty;
                    break;
                case ECfmEditableListItemState.Changed:
                    result = " (*)";
                    break;
                case ECfmEditableListItemState.New:
                    result = " (+)";
                    break;
                case ECfmEditableListItemState.ValidationError:
                    result = " (!)";
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
