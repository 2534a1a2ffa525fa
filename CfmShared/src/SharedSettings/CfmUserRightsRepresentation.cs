using System.Windows.Forms;

namespace CfmShared.SharedSettings
{
   /// <summary>
   /// The WinForms view of one user's rights, shown in the panel the rights editor gives it.
   /// </summary>
   public abstract class CfmUserRightsRepresentation
   {
      /// <summary>
      /// Shows the view in the container.
      /// </summary>
      /// <param name="container">The panel with the UI on it.</param>
      public void AttachToContainer(Control container)
      {
         container.Controls.Add(view);
      }

      /// <summary>
      /// Takes the view out of the container it was attached to.
      /// </summary>
      public void DetachFromContainer()
      {
         if (view.Parent != null)
            view.Parent.Controls.Remove(view);
      }

      protected Control view;
   }

   /// <summary>
   /// Administrator and guest rights are fixed: the view shows only an explanation.
   /// </summary>
   public class CfmUserRightsRepresentationSpecialCases : CfmUserRightsRepresentation
   {
      public CfmUserRightsRepresentationSpecialCases(string explanation)
      {
         view = new Label { Text = explanation, Dock = DockStyle.Fill };
      }
   }

   /// <summary>
   /// An ordinary user's rights: a tree of check boxes over the rights nodes. Toggling a box sets the
   /// node's Checked, which is what gets saved, and calls onChanged.
   /// </summary>
   public class CfmUserRightsRepresentationOrdinaryUser : CfmUserRightsRepresentation
   {
      public CfmUserRightsRepresentationOrdinaryUser(TreeNode rightsRoot, CfmUserRightsItem.NotifyUpdated onChanged)
      {
         // The root itself joins the tree: moving its children would take them out of rightsRoot.Nodes,
         // which the item saves from.
         var tree = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };
         tree.Nodes.Add(rightsRoot);
         tree.ExpandAll();
         tree.AfterCheck += (sender, e) => onChanged();
         view = tree;
      }
   }
}
