/*
 * Defines the fixed guest entry, built like the administrator one: the guest user-type text as id,
 * not editable, no update callback, and an explanation panel in place of an editable rights tree.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using CfmShared.Properties;

namespace CfmShared.SharedSettings
{
   /// <summary>
   /// CfmUserRightsItemGuest describes the default guest user.
   /// </summary>
   public class CfmUserRightsItemGuest : CfmUserRightsItem
   {
      /// <summary>
      /// Constructor used during the default right lists creation.
      /// </summary>
      /// <param name="rightsRoot">The tree root of the tree that represents the user's rights.</param>
      /// <param name="isNewItem">True if the item is new; false if it is being loaded from the registry.</param>
      public CfmUserRightsItemGuest(TreeNode rightsRoot, bool isNewItem)
         : base(Resources.UserTypeGuest, false, rightsRoot, null, isNewItem)
      {
         rightsRepresentation = new CfmUserRightsRepresentationSpecialCases(Resources.UserRightsGuestExplanation);
      }

      public CfmUserRightsItemGuest(XmlNode userData, TreeNode rightsRoot, bool isNewItem)
         : this(rightsRoot, isNewItem)
      {
         // Executes after the chained constructor, replacing its default id and empty password
         // with the values stored in the XML.
         AssignDataFromNode(userData);
      }
   }
}
