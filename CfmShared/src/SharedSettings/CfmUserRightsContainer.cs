namespace CfmShared.SharedSettings
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;

	using CfmShared.Environment;

	/// <summary>
	/// Holds the user list loaded from the shared rights XML, keeps the list box and combo box in
	/// step with it, and enables or disables menu pages and their subitems for a chosen user.
	/// </summary>
	public class CfmUserRightsContainer
	{
		private const string settingsFileName = "CfmUserRights.xml";

		internal const string NODETYPE_ADMIN = "admin";
		internal const string NODETYPE_GUEST = "guest";
		internal const string NODETYPE_USER = "user";

		private Control mainMenuContainer;

		private XmlDocument userRightsRepresentation;
		private List<CfmUserRightsItem> items = new List<CfmUserRightsItem>();

		public CfmUserRightsContainer(Control mainMenuContainer)
		{
			this.mainMenuContainer = mainMenuContainer;
		}

		public event EventHandler ModifiedChanged;

		public bool HasUsers
		{
			get { return !(this.items.Count == 0); }
		}

		private bool isModified = false;
		/// <summary>
		/// Every assignment raises ModifiedChanged, even when the value does not change.
		/// </summary>
		public bool IsModified
		{
			get { return this.isModified; }
			set
			{
				this.isModified = value;
				var del = this.ModifiedChanged;
				if (del != null)
				{
					del(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Any load or parse failure leaves the document null and the list and controls empty,
		/// while IsModified is still reset.
		/// </summary>
		public void Load(ListBox listBox, ComboBox comboBox)
		{
			listBox.Items.Clear();
			comboBox.Items.Clear();
			this.items.Clear();
			var settingsFilePath = Path.Combine(CfmPathEnvironment.CommonConfigurationFilePath, settingsFileName);
			if (File.Exists(settingsFilePath))
			{
				this.userRightsRepresentation = new XmlDocument();
				try
				{
					this.userRightsRepresentation.Load(settingsFilePath);
					var users = this.userRightsRepresentation.SelectNodes("CfmUserRights/User");
					foreach (XmlNode userNode in users)
					{
						var structure = WalkUIStructureForUser(this.mainMenuContainer, userNode);
						CfmUserRightsItem item = null;
						// Throws when a User node has no nodeType attribute. An unknown type adds
						// a null item to the list.
						switch (userNode.Attributes["nodeType"].Value)
						{
							case NODETYPE_ADMIN:
								item = new CfmUserRightsItemAdmin(userNode, structure, false);
								break;
							case NODETYPE_GUEST:
								item = new CfmUserRightsItemGuest(userNode, structure, false);
								break;
							case NODETYPE_USER:
								item = new CfmUserRightsItemOrdinaryUser(userNode, structure, this.UpdateNotifier, false);
								break;
						}
						this.items.Add(item);
					}

					FillControl(listBox, this.items);
					FillControl(comboBox, this.items);
				}
				catch
				{
					this.userRightsRepresentation = null;
					this.items.Clear();
					listBox.Items.Clear();
					comboBox.Items.Clear();
				}
			}
			this.IsModified = false;
		}

		private void UpdateNotifier()
		{
			this.IsModified = true;
		}

		/// <summary>
		/// The document is rebuilt from the items in memory, so it also serves later
		/// ApplyUserRights calls without a reload.
		/// </summary>
		public void Save()
		{
			this.userRightsRepresentation = BuildXmlRepresentation();
			StoreRepresentation(this.userRightsRepresentation);
			this.IsModified = false;
		}

		/// <summary>
		/// Clears users and the document from memory and the file.
		/// </summary>
		public void RevertToDefault(ListBox listBox, ComboBox combobox)
		{
			var settingsFilePath = Path.Combine(CfmPathEnvironment.CommonConfigurationFilePath, settingsFileName);
			if (File.Exists(settingsFilePath))
			{
				File.Delete(settingsFilePath);
			}
			listBox.Items.Clear();
			combobox.Items.Clear();
			this.items.Clear();
			this.userRightsRepresentation = null;
			this.IsModified = false;
		}

		private static void FillControl(ListBox listBox, List<CfmUserRightsItem> items)
		{
			listBox.Items.Clear();
			listBox.Items.AddRange(items.ToArray());
		}

		private static void FillControl(ComboBox comboBox, List<CfmUserRightsItem> items)
		{
			comboBox.Items.Clear();
			comboBox.Items.AddRange(items.ToArray());
		}

		/// <summary>
		/// Adding to an empty list creates the administrator, with everything checked, and the
		/// guest instead of a new user. Only later calls add ordinary users.
		/// </summary>
		public void AddNewUser(ListBox listBoxUsers, ComboBox comboBoxUser)
		{
			// Create a new item depending on whether we have users or not
			if (!HasUsers)
			{
				// Create Administrator and Guest - no grid checks
				var adminRightsRoot = WalkUIStructure(mainMenuContainer, true);
				this.items.Add(new CfmUserRightsItemAdmin(adminRightsRoot, true));
				var guestRightsRoot = WalkUIStructure(mainMenuContainer, false);
				this.items.Add(new CfmUserRightsItemGuest(guestRightsRoot, true));
				FillControl(listBoxUsers, this.items);
				listBoxUsers.SelectedIndex = 0;
				FillControl(comboBoxUser, this.items);
				comboBoxUser.SelectedIndex = 0;
			}
			else
			{
				// Create a new user and select it
				var rightsRoot = WalkUIStructure(mainMenuContainer, false);
				var newItem = new CfmUserRightsItemOrdinaryUser(rightsRoot, this.UpdateNotifier, true);
				this.items.Add(newItem);
				listBoxUsers.Items.Add(newItem);
				listBoxUsers.SelectedIndex = listBoxUsers.Items.Count - 1;
				comboBoxUser.Items.Add(newItem);
			}
			this.IsModified = true;
		}

		public void RemoveUser(ListBox listBoxUsers, ComboBox comboBoxUsers, CfmUserRightsItem cfmUserRightsItem)
		{
			this.items.Remove(cfmUserRightsItem);
			listBoxUsers.Items.Remove(cfmUserRightsItem);
			comboBoxUsers.Items.Remove(cfmUserRightsItem);
			this.IsModified = true;
		}

		/// <summary>
		/// Returns true, and marks the container modified, only when one of the three values
		/// changed.
		/// </summary>
		public bool CacheValues(CfmUserRightsItem item, string userId, string password, string confirmPassword)
		{
			var retval = false;
			if (item.UserId != userId || item.Password != password || item.ConfirmPassword != confirmPassword)
			{
				item.UserId = userId;
				item.Password = password;
				item.ConfirmPassword = confirmPassword;
				this.IsModified = true;
				retval = true;
			}
			return retval;
		}

		/// <summary>
		/// Uses the first guest in the loaded or saved document. It does nothing when users were
		/// added but the document was never loaded or saved.
		/// </summary>
		public void ApplyDefaultUserRights(ComboBox usersCombo)
		{
			// User rights
			if (this.HasUsers && this.userRightsRepresentation != null)
			{
				// Get the default user
				// First attempt is to get the first user with Guest node
				var defaultUser = this.userRightsRepresentation.SelectSingleNode(string.Format("CfmUserRights/User[@nodeType='{0}']", CfmUserRightsContainer.NODETYPE_GUEST));
				if (defaultUser != null)
				{
					var userId = defaultUser.Attributes["userId"].Value;
					ApplyUserRights(userId); // Sets all the controls
					// FindString matches by prefix, so a different user whose id begins with this
					// one could be selected.
					usersCombo.SelectedIndex = usersCombo.FindString(userId);
				}
			}
		}

		public void ApplyUserRights(string userId)
		{
			// The id is turned into a quoted literal so that quotes inside it cannot break the
			// query.
			var xpath = string.Format("CfmUserRights/User[@userId={0}]", ToXPathLiteral(userId));
			var userNode = this.userRightsRepresentation.SelectSingleNode(xpath);
			if (userNode != null)
			{
				// Iterate through all the menu pages
				foreach (Control page in this.mainMenuContainer.Controls)
				{
					// Pages with RightsDisplayOrder -1 are left out of rights handling and keep
					// their current state.
					if (page is ICfmUserRightsParticipant && ((ICfmUserRightsParticipant)page).RightsDisplayOrder != -1)
					{
						// Select corresponding page node
						var pageQuery = string.Format("UiItem[@controlName = '{0}']", page.Name);
							var pageNode = userNode.SelectSingleNode(pageQuery);
							if (pageNode != null)
							{
								// Enabled value should be present
								var enabled = true;
								try
								{
									// A missing or unparseable enabled attribute leaves the page
									// enabled.
									enabled = bool.Parse(pageNode.Attributes["enabled"].Value);
								}
								catch
								{
								}
							
								page.Enabled = enabled;
								// The page Tag holds the header button or panel; it is toggled
								// together with the page.
								if (page.Tag is Control)
								{ // all of the header buttons should have MenuPage as their Tags
									((Control)page.Tag).Enabled = enabled;
								}
								if (page.Tag is Control)
								{
									ApplyUserRightsToMenuSubitems(userNode.Attributes["nodeType"].Value, (Control)page.Tag, pageNode);
								}
							}
							else
							{
								//Using nodeType to determine if a control was missing and needs a default value
								var enabledDefault = false;
								switch (userNode.Attributes["nodeType"].Value)
								{
									case NODETYPE_ADMIN:
										enabledDefault = true;
										break;
									case NODETYPE_GUEST:
										enabledDefault = false;
										break;
									case NODETYPE_USER:
										enabledDefault = false;
										break;
								}
								// Apply the default to the page itself
								page.Enabled = enabledDefault;
								if (page.Tag is Control)
								{ // all of the header buttons should have MenuPage as their Tags
									((Control)page.Tag).Enabled = enabledDefault;
								}
							}
					}
				}
			}
		}

		/// <summary>
		/// XPath 1.0 has no escape for quotes. A value containing both kinds is split with concat;
		/// a'b"c becomes concat('a',"'",'b"c').
		/// </summary>
		private static string ToXPathLiteral(string value)
		{
			if (value == null || !value.Contains("'"))
			{
				return "'" + value + "'";
			}
			if (!value.Contains("\""))
			{
				return "\"" + value + "\"";
			}
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		private static void ApplyUserRightsToMenuSubitems(string nodeType, Control tagControl, XmlNode menuItemNode)
		{
			Control target;
			// A tag control with exactly one child is treated as a wrapper panel, and its children
			// are searched instead.
			if (tagControl.Controls.Count == 1) //one panel
			{
				target = tagControl.Controls[0];
			}
			else // MultiPanel control?
			{
				target = tagControl;
			}
			// Iterate through the collection of controls
			foreach (Control control in target.Controls)
			{
				if (control is ICfmUserRightsParticipant && ((ICfmUserRightsParticipant)control).RightsDisplayOrder != -1)
				{
					// Select corresponding item node
					var itemQuery = string.Format("UiItem[@controlName = '{0}']", control.Name);
					var itemNode = menuItemNode.SelectSingleNode(itemQuery);
					if (itemNode != null)
					{
						// Enabled value should be present
						var enabled = true;
						try
						{
							enabled = bool.Parse(itemNode.Attributes["enabled"].Value);
						}
						catch
						{
						}

						control.Enabled = enabled;
						if (control.Tag is Control)
						{
							((Control)control.Tag).Enabled = enabled;
						}
					}
					else
					{
						//Using nodeType to determine if a control was missing and needs a default value
						var enabledDefault = false;
						switch (nodeType)
						{
							case NODETYPE_ADMIN:
								enabledDefault = true;
								break;
							case NODETYPE_GUEST:
								enabledDefault = false;
								break;
							case NODETYPE_USER:
								enabledDefault = false;
								break;
						}
						// Apply the default to the control itself
						control.Enabled = enabledDefault;
						if (control.Tag is Control)
						{
							((Control)control.Tag).Enabled = enabledDefault;
						}
					}
				}
			}
		}

		private static void ResetUIToDefaultState(Control mainMenuContainer)
		{
			// Enable all the controls - this routine is for test purpose (only)
			// Not used in the production code
			foreach (Control control in mainMenuContainer.Controls)
			{
				if (control is ICfmUserRightsParticipant && ((ICfmUserRightsParticipant)control).RightsDisplayOrder != -1)
				{
					control.Enabled = true;
					if (control.Tag is Control)
					{
						((Control)control.Tag).Enabled = true;
					}
					ResetSubmenuToDefaultState(control);
				}
			}
		}

		private static void ResetSubmenuToDefaultState(Control control)
		{
			// Not used in the production code
			Control target;
			if (control.Controls.Count == 1)
			{
				target = control.Controls[0];
			}
			else
			{
				target = control;
			}
			foreach (Control childControl in target.Controls)
			{
				if (control is ICfmUserRightsParticipant && ((ICfmUserRightsParticipant)control).RightsDisplayOrder != -1)
				{
					childControl.Enabled = true;
				}
			}
		}


		/// <summary>
		/// Builds the rights tree for a new user. Top-level pages and their subitems are ordered by
		/// RightsDisplayOrder.
		/// </summary>
		private static TreeNode WalkUIStructure(Control mainMenuContainer, bool defaultEnabled)
		{
			var tn = new TreeNode("****");
			var tmpList = new List<ICfmUserRightsParticipant>();
			// Get all the pages processes (including the left ones), stored in tags

			foreach (Control ctrl in mainMenuContainer.Controls)
			{
				if (ctrl is ICfmUserRightsParticipant && ((ICfmUserRightsParticipant)ctrl).RightsDisplayOrder != -1)
				{
					tmpList.Add((ICfmUserRightsParticipant)ctrl);
				}
			}
			tmpList.Sort(
				delegate(ICfmUserRightsParticipant x1, ICfmUserRightsParticipant x2)
					{
						return x1.RightsDisplayOrder.CompareTo(x2.RightsDisplayOrder);
					}
				);
			foreach (var i in tmpList)
			{
				tn.Nodes.Add(BuildSubmenuTree(i, defaultEnabled));
			}
			tn.ExpandAll();

			return tn;
		}

		private static TreeNode WalkUIStructureForUser(Control mainMenuContainer, XmlNode storedUserRights)
		{
			var tn = new TreeNode("****");
			var tmpList = new List<ICfmUserRightsParticipant>();
			// Get all the pages processes (including the left ones), stored in tags

			foreach (Control ctrl in mainMenuContainer.Controls)
			{
				if (ctrl is ICfmUserRightsParticipant && ((ICfmUserRightsParticipant)ctrl).RightsDisplayOrder != -1)
				{
					tmpList.Add((ICfmUserRightsParticipant)ctrl);
				}
			}

			tmpList.Sort(
				delegate(ICfmUserRightsParticipant x1, ICfmUserRightsParticipant x2)
					{
						return x1.RightsDisplayOrder.CompareTo(x2.RightsDisplayOrder);
					}
				);
			foreach (var i in tmpList)
			{
				tn.Nodes.Add(BuildSubmenuTree(i, storedUserRights));
			}
			tn.ExpandAll();

			return tn;
		}

		private static TreeNode BuildSubmenuTree(ICfmUserRightsParticipant participant, bool defaultEnabled)
		{
			Control par = (Control)participant;
			var retval = new TreeNode(par.Text);
			retval.Tag = par;
			// User is always enabled, other are unchecked (disabled)
			retval.Checked = (participant.CanDisableForUsers) ? defaultEnabled : true;
			if (par.Tag is Control) // is multi-panel page
			{
				BuildPageSubmenu(retval, (Control)par.Tag, defaultEnabled);
			}
			return retval;
		}

		/// <summary>
		/// Rebuilds one page node from stored rights. Pages that are not stored are unchecked, and
		/// the administrator is forced to checked.
		/// </summary>
		private static TreeNode BuildSubmenuTree(ICfmUserRightsParticipant participant, XmlNode storedRights)
		{
			Control par = (Control)participant;
			var retval = new TreeNode(par.Text);
			retval.Tag = par;
			// Select corresponding item node
			var itemQuery = string.Format("UiItem[@controlName='{0}']", ((Control)participant).Name);
			var itemNode = storedRights.SelectSingleNode(itemQuery);
			// bool.Parse throws on a missing or invalid attribute, which ends the whole Load in
			// its catch.
			retval.Checked = (itemNode == null) ? false : bool.Parse(itemNode.Attributes["enabled"].Value);
			switch (storedRights.Attributes["nodeType"].Value)
			{
				// User is always enabled
				case NODETYPE_ADMIN:
					retval.Checked = true;
					break;
			}
			// Subitems are built only when the page node is stored, so an unstored multi-panel
			// page gets no children.
			if (par.Tag is Control && itemNode != null) // is multi-panel page
			{
				BuildPageSubmenu(storedRights.Attributes["nodeType"].Value, retval, (Control)par.Tag, itemNode);
			}
			return retval;
		}

		private static void BuildPageSubmenu(TreeNode pageNode, Control multiPanePage, bool defaultEnabled)
		{
			Control target;
			if (multiPanePage.Controls.Count == 1) //one panel
			{
				target = multiPanePage.Controls[0];
			}
			else // MultiPanel control?
			{
				target = multiPanePage;
			}
			var tmpList = new List<ICfmUserRightsParticipant>();
			// Get all the pages processes (including the left ones), stored in tags
			foreach (Control ctrl in target.Controls)
			{
				if (ctrl is ICfmUserRightsParticipant && ((ICfmUserRightsParticipant)ctrl).RightsDisplayOrder != -1)
				{
					tmpList.Add((ICfmUserRightsParticipant)ctrl);
				}
			}
			tmpList.Sort(
				delegate(ICfmUserRightsParticipant x1, ICfmUserRightsParticipant x2)
					{
						return x1.RightsDisplayOrder.CompareTo(x2.RightsDisplayOrder);
					}
				);
			foreach (Control i in tmpList)
			{
				var newNode = new TreeNode(i.Text);
				newNode.Tag = i;
				newNode.Checked = defaultEnabled;
				pageNode.Nodes.Add(newNode);
			}
		}

		private static void BuildPageSubmenu(string nodeType, TreeNode pageNode, Control multiPanePage, XmlNode storedRights)
		{
			Control target;
			if (multiPanePage.Controls.Count == 1) //one panel
			{
				target = multiPanePage.Controls[0];
			}
			else // MultiPanel control?
			{
				target = multiPanePage;
			}
			var tmpList = new List<ICfmUserRightsParticipant>();
			// Get all the pages processes (including the left ones), stored in tags
			foreach (Control ctrl in target.Controls)
			{
				if (ctrl is ICfmUserRightsParticipant && ((ICfmUserRightsParticipant)ctrl).RightsDisplayOrder != -1)
				{
					tmpList.Add((ICfmUserRightsParticipant)ctrl);
				}
			}
			tmpList.Sort(
				delegate(ICfmUserRightsParticipant x1, ICfmUserRightsParticipant x2)
					{
						return x1.RightsDisplayOrder.CompareTo(x2.RightsDisplayOrder);
					}
				);
			foreach (Control i in tmpList)
			{
				var newNode = new TreeNode(i.Text);
				newNode.Tag = i;
				// Select corresponding item node
				var itemQuery = string.Format("UiItem[@controlName='{0}']", i.Name);
				var itemNode = storedRights.SelectSingleNode(itemQuery);
				newNode.Checked = (itemNode == null) ? false : bool.Parse(itemNode.Attributes["enabled"].Value);
				switch (nodeType)
				{
					case NODETYPE_ADMIN: // User is always enabled
						newNode.Checked = true; 
						break;
				}
				pageNode.Nodes.Add(newNode);
			}
		}

		private XmlDocument BuildXmlRepresentation()
		{
			var xmlToSave = new XmlDocument();
			xmlToSave.LoadXml("<CfmUserRights/>");
			foreach (var item in this.items)
			{
				xmlToSave.DocumentElement.AppendChild(item.GetXmlRepresentation(xmlToSave));
			}
			return xmlToSave;
		}

		private static void StoreRepresentation(XmlDocument toSave)
		{
			var settingsFilePath = Path.Combine(CfmPathEnvironment.CommonConfigurationFilePath, settingsFileName);
			if (!Directory.Exists(Path.GetDirectoryName(settingsFilePath)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(settingsFilePath));
			}
			// Overwrites the shared file for all users of the machine.
			toSave.Save(settingsFilePath);
		}


		/// <summary>
		/// Returns not valid item
		/// </summary>
		/// <returns></returns>
		public CfmUserRightsItem Validate(ListBox listBoxUsers)
		{
			CfmUserRightsItem retval = null;
			// 1. Perform validation ~ "don't leave item without validation"
			foreach (CfmUserRightsItem item in listBoxUsers.Items)
			{
				var stateToValidate = (item.ItemState == ECfmEditableListItemState.ValidationError) ? ECfmEditableListItemState.Changed : item.ItemState;

				item.ValidateItem(stateToValidate);

				if (retval == null && item.ItemState == ECfmEditableListItemState.ValidationError)
				{
					retval = item;
				}
			}
			return retval;
		}

	}
}
