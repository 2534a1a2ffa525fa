/*
 * Holds one user's entry in the rights settings list: a user id, a password with its confirmation,
 * a tree of UI rights, and a state that every setter refreshes through ValidateItem. Derived
 * constructors choose the rights representation that AttachControlToContainer and
 * DetachFromContainer forward to. They may also load the id and password from XML through
 * AssignDataFromNode. GetXmlRepresentation writes the item back as a User element whose children
 * mirror the tree below rightsRoot, built recursively by CreateNodeXmlRepresentation.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using CfmShared.Properties;

namespace CfmShared.SharedSettings
{
   /// <summary>
   /// The CfmUserRightsItem class describes the interface that user right items have to implement, and provides basic functionality to the derived classes.
   /// </summary>
   public abstract class CfmUserRightsItem
   {
      /// <summary>
      /// Creates a user rights item for a user.
      /// </summary>
      /// <param name="userId">Should equal CfmUserType.ToString() for administrator or guest users, any string for regular users.</param>
      /// <param name="isEditable">Should be false for administrator and guest users, true for ordinary users.</param>
      /// <param name="rightsRoot">The root node with the rights representation on the layout. It has to be a clone of the layout tree, different for each item.</param>
      /// <param name="updateNotifier">Method that will be called when the validity of this item's state changes, can be null.</param>
      /// <param name="isNewItem">True for newly created items.</param>
      public CfmUserRightsItem(string userId, bool isEditable, TreeNode rightsRoot, NotifyUpdated updateNotifier, bool isNewItem)
      {
         this.userId = userId;
         this.IsEditable = isEditable;
         this.rightsRoot = rightsRoot;
         this.updateNotifier = updateNotifier;
         // The initial state comes only from isNewItem and no validation runs here, so a loaded
         // item stays Unchanged until one of the setters is used.
         ItemState = isNewItem ? ECfmEditableListItemState.New : ECfmEditableListItemState.Unchanged;
      }

      /// <summary>
      /// Can be generic.Unchanged, generic.Changed, generic.New, ValidationError with some text assigned to ErrorMessage.
      /// </summary>
      public ECfmEditableListItemState ItemState { get; protected set; }

      /// <summary>
      /// UserId can't be an empty string.
      /// </summary>
      public string UserId
      {
         get
         {
            return userId;
         }
         set
         {
            userId = value;
            // Every setter revalidates with Changed, so a successful edit leaves the item Changed
            // even if it was New, while a failed check leaves ValidationError.
            ValidateItem(ECfmEditableListItemState.Changed);
         }
      }

      /// <summary>
      /// Validates this item's UserId and Password fields.
      /// </summary>
      /// <param name="setIfNoError">If there is an error, the ItemState will be set to ValidationError. If there is no error, ItemState gets the value of this argument.</param>
      public void ValidateItem(ECfmEditableListItemState setIfNoError)
      {
         // The empty-id check runs first, so when the id is empty and the passwords also differ,
         // only the empty-id message is reported.
         if (userId == string.Empty)
         {
            ItemState = ECfmEditableListItemState.ValidationError;
            ErrorMessage = Resources.UserRightsItemErrorEmptyUserId;
            return;
         }

         // For example, password "abc" with an empty confirmation gives ValidationError; setting
         // ConfirmPassword to "abc" afterwards passes both checks and clears the message.
         if (password != confirmPassword)
         {
            ItemState = ECfmEditableListItemState.ValidationError;
            ErrorMessage = Resources.UserRightsItemErrorPasswordMismatch;
            return;
         }

         ItemState = setIfNoError;
         // ErrorMessage has a private setter and is written only in this method, so it returns to
         // empty only after a successful validation.
         ErrorMessage = string.Empty;
      }

      /// <summary>
      /// User's password.
      /// </summary>
      public string Password
      {
         get
         {
            return password;
         }
         set
         {
            password = value;
            ValidateItem(ECfmEditableListItemState.Changed);
         }
      }

      /// <summary>
      /// Confirmation of the user's password (must be the same).
      /// </summary>
      public string ConfirmPassword
      {
         get
         {
            return confirmPassword;
         }
         set
         {
            confirmPassword = value;
            ValidateItem(ECfmEditableListItemState.Changed);
         }
      }

      /// <summary>
      /// An error message indicating what has to be fixed before the settings can be saved; string.Empty if everything is ok.
      /// </summary>
      public string ErrorMessage
      {
         get
         {
            return errorMessage;
         }
         private set
         {
            errorMessage = value;
         }
      }

      /// <summary>
      /// Administrator and guest users can't be changed.
      /// </summary>
      public bool IsEditable { get; protected set; }

      /// <summary>
      /// Connects the representation of this item's rights with a panel.
      /// </summary>
      /// <param name="container">The panel with the UI on it.</param>
      public void AttachControlToContainer(Control container)
      {
         // rightsRepresentation is assigned by each derived constructor, so this reaches either
         // the explanation panel of the fixed users or the editable tree of an ordinary user.
         rightsRepresentation.AttachToContainer(container);
      }

      /// <summary>
      /// Disconnects the representation of this item's rights from the panel.
      /// </summary>
      public void DetachFromContainer()
      {
         rightsRepresentation.DetachFromContainer();
      }

      /// <summary>
      /// Returns userId and ECfmEditableListItemStateExtension.ToListString of ItemState.
      /// </summary>
      /// <returns>A string combination of userId and ItemState.</returns>
      public override string ToString()
      {
         return this.userId + ItemState.ToListString();
      }

      /// <summary>
      /// Only the children of rightsRoot are written, each as a UiItem subtree; the root itself
      /// produces no element.
      /// </summary>
      internal XmlNode GetXmlRepresentation(XmlDocument destination)
      {
         XmlNode retNode = destination.CreateElement("User");

         // Atributes
         retNode.Attributes.Append(destination.CreateAttribute("userId"));
         retNode.Attributes["userId"].Value = this.userId;
         
         retNode.Attributes.Append(destination.CreateAttribute("password"));
         retNode.Attributes["password"].Value = this.password;

         retNode.Attributes.Append(destination.CreateAttribute("nodeType"));
         // The runtime subtype decides nodeType: admin and guest are matched by type, and any
         // other subclass is written as user.
         if (this is CfmUserRightsItemAdmin) retNode.Attributes["nodeType"].Value = "admin";
         else if (this is CfmUserRightsItemGuest) retNode.Attributes["nodeType"].Value = "guest";
         else retNode.Attributes["nodeType"].Value = "user";

         foreach (TreeNode childRightsNode in this.rightsRoot.Nodes)
            retNode.AppendChild(CreateNodeXmlRepresentation(destination, childRightsNode));

         return retNode;
      }

      protected void AssignDataFromNode(XmlNode userData)
      {
         userId = userData.Attributes["userId"].Value;
         // The fields are set directly, not through the properties, so no validation runs and
         // ItemState keeps its constructor value. Copying password into confirmPassword means a
         // loaded item never starts with a mismatch.
         password = confirmPassword = userData.Attributes["password"].Value;
      }

      /// <summary>
      /// A recursive method which builds the xml data of the whole tree.
      /// </summary>
      /// <param name="destination">XmlDocument to which new nodes will be added.</param>
      /// <param name="rightsNode">Source TreeNode.</param>
      private XmlNode CreateNodeXmlRepresentation(XmlDocument destination, TreeNode rightsNode)
      {
         XmlNode retNode = destination.CreateElement("UiItem");

         // Atributes
         retNode.Attributes.Append(destination.CreateAttribute("controlName"));
         // Each node's Tag must be both a Control and an ICfmUserRightsParticipant, otherwise one
         // of these casts throws InvalidCastException.
         retNode.Attributes["controlName"].Value = ((Control)rightsNode.Tag).Name;

         // Nodes that cannot be disabled for users are always written as enabled, whatever their
         // check box shows. bool.ToString makes the value "True" or "False".
         bool isEnabled = ((ICfmUserRightsParticipant)rightsNode.Tag).CanDisableForUsers ? rightsNode.Checked : true;
         retNode.Attributes.Append(destination.CreateAttribute("enabled"));
         retNode.Attributes["enabled"].Value = isEnabled.ToString();

         foreach (TreeNode childRightsNode in rightsNode.Nodes)
            retNode.AppendChild(CreateNodeXmlRepresentation(destination, childRightsNode));

         return retNode;
      }

      protected string userId;
      /// <summary>
      /// Its Checked values are read at save time, so they are what GetXmlRepresentation stores as
      /// this user's rights.
      /// </summary>
      protected TreeNode rightsRoot;
      protected NotifyUpdated updateNotifier;
      protected CfmUserRightsRepresentation rightsRepresentation;

      protected string password = string.Empty;
      protected string confirmPassword = string.Empty;
      private string errorMessage = string.Empty;
      
      public delegate void NotifyUpdated();
   }
}
