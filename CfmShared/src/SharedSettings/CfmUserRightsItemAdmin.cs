/*
 * Defines the fixed administrator entry. It uses the admin user-type text as its id, is not
 * editable, has no update callback, and shows an explanation panel instead of an editable rights
 * tree.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using CfmShared.Properties;

namespace CfmShared.SharedSettings
{
   /// <summary>
   /// CfmUserRightsItemAdmin describes a user which has all the rights.
   /// </summary>
   public class CfmUserRightsItemAdmin : CfmUserRightsItem
   {
      /// <summary>
      /// Constructor used during the default right lists creation.
      /// </summary>
      /// <param name="rightsRoot">The tree root of the tree that represents the user's rights.</param>
      /// <param name="isNewItem">True if the item is new; false if it is being loaded from the registry.</param>
      public CfmUserRightsItemAdmin(TreeNode rightsRoot, bool isNewItem)
         : base(Resources.UserTypeAdmin, false, rightsRoot, null, isNewItem)
      {
         rightsRepresentation = new CfmUserRightsRepresentationSpecialCases(Resources.UserRightsAdminExplanation);
      }

      public CfmUserRightsItemAdmin(XmlNode userData, TreeNode rightsRoot, bool isNewItem)
         : this(rightsRoot, isNewItem)
      {
         // Runs after the chained constructor, so the id and password read from the XML replace
         // the default id set there.
         AssignDataFromNode(userData);
      }
   }
}
