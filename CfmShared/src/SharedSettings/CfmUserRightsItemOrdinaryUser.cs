/*
 * Defines the editable user entry, whose rights are shown as an editable tree over rigthsRoot.
 * Edits in that tree reach the item through UpdateNotifierInterceptor, which marks the item
 * Changed before passing the call on to the caller's updateNotifier.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using CfmShared.Properties;

namespace CfmShared.SharedSettings
{
   /// <summary>
   /// CfmUserRightsItemOrdinaryUser describes the user that can be added to the list and edited.
   /// </summary>
   public class CfmUserRightsItemOrdinaryUser : CfmUserRightsItem
   {
      /// <summary>
      /// Constructor used during the default right lists creation.
      /// </summary>
      /// <param name="rigthsRoot">The tree root of the tree that represents the user's rights.</param>
      /// <param name="updateNotifier">Method that will be called when the validity of this item's state changes.</param>
      /// <param name="isNewItem">True if the item is new; false if it is being loaded from the registry.</param>
      public CfmUserRightsItemOrdinaryUser(TreeNode rigthsRoot, NotifyUpdated updateNotifier, bool isNewItem)
         : base(Resources.UserTypeOrdinaryUser, true, rigthsRoot, updateNotifier, isNewItem)
      {
         // The representation receives the interceptor rather than updateNotifier itself, so
         // ItemState is already Changed when the outside listener runs.
         rightsRepresentation = new CfmUserRightsRepresentationOrdinaryUser(rigthsRoot, new NotifyUpdated(UpdateNotifierInterceptor));
      }

      public CfmUserRightsItemOrdinaryUser(XmlNode userData, TreeNode rightsRoot, NotifyUpdated updateNotifier, bool isNewItem)
         : this(rightsRoot, updateNotifier, isNewItem)
      {
         AssignDataFromNode(userData);
      }

      private void UpdateNotifierInterceptor()
      {
         // Exists only to change ItemState.
         ItemState = ECfmEditableListItemState.Changed;
         // ValidateItem is not called on this path, so a rights-tree edit does not recheck the id
         // or the passwords.
         updateNotifier();
      }
   }
}
