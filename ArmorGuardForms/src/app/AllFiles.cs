/*
 * Presents a two-pane file manager: a tree of folders (under the first root) and of contact groups
 * and contacts (under the second root) beside a list of files. Selecting a folder node copies its
 * id and its block and encryption settings into Global's CurrentFolder fields, and populateData
 * then refills the list for it; selecting a contact instead lists files shared by that contact.
 * Uploads and downloads move no data here: they only add "Pending" FileQueue rows through
 * Database.AddFileInQueue. Drags between and within the two views call Global.moveFile or
 * Global.moveFolder and then rebuild the affected view. Each node and item carries a tag
 * (TagFileFolder with type 0 for a folder and 1 for a file, or TagContact), and the menu handlers
 * act on whichever tag was last stored in fileDetails.
 */
using Melverix;
using CybeRo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Security;
using System.Timers;
using System.Threading.Tasks;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ArmorGuard.Forms.dialog;
using ArmorGuard.Properties;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace ArmorGuard.Forms.app
{
	using Models = CybeRo.Models;

	public class AllFiles : Form
	{

		private int BlocksCompleted;

		private int NoOfBlocks;

		private int total_blocks;

		private int blocks_completed;

		private int blockSize;

		private double encoding_progress;

		/// <summary>
		/// Supplies one BtoZRecords row per entry to LoaderLoadUploadFile, and its Length is also
		/// stored as the file's block count.
		/// </summary>
		private string[] B2ZRecords;

		private string[] file_list;

		private string aRecord;

		private string path;

		private string item_out;

		private string reportUrl;

		/// <summary>
		/// Remembers the kind of the last drop source. It keeps its old value when a drop carries
		/// neither a TreeNode nor a ListViewItem[].
		/// </summary>
		private string dragdropControl;

		private byte server_1;

		private byte server_2;

		private byte server_1_2;

		private byte status;

		/// <summary>
		/// Overwritten by every InsertFolder during a directory import, so during recursion the
		/// parent id is carried by parameters, not by this field.
		/// </summary>
		private int folder_id;

		private double encoding_progress_out;

		/// <summary>
		/// Holds the tag of the last selected list item or tree folder. The delete, properties,
		/// share, copy and report handlers all read it.
		/// </summary>
		private TagFileFolder fileDetails;

		/// <summary>
		/// Set only by list selection. The file Properties dialog takes its id from here.
		/// </summary>
		private TagFileFolder selected_fileDetails;

		private TagContact contactTag;

		/// <summary>
		/// True when the last list item whose selection changed had a file tag (type 1). The Report
		/// item requires it.
		/// </summary>
		private bool isFile;

		private LoaderForm lf;

		private int treeviewFolderIndex;

		/// <summary>
		/// True only while listView1_ItemDrag is inside DoDragDrop.
		/// </summary>
		private bool privateDrag;

		private ListViewItem[] myItems;

		/// <summary>
		/// Level of the last selected tree node, where 0 is a root. F2 rename uses it.
		/// </summary>
		private int treeviewFolderLevel;

		/// <summary>
		/// Set for each picked file in ButtonUpload_Click, and read by LoaderLoadUploadFile to
		/// build the File row.
		/// </summary>
		private FileInfo fileinfo;

		private System.Timers.Timer _timer;

		private IContainer components;

		private ImageList imageListLarge;

		private ColumnHeader columnSize;

		private ColumnHeader columnType;

		private ColumnHeader columnDateAdded;

		private ColumnHeader columnEncryptionType;

		private ColumnHeader columnBlockLength;

		private ColumnHeader columnName;

		private ListView listView1;

		private ContextMenuStrip contextMenuStripFile;

		private ToolStripMenuItem iconMenuMarkFavourite;

		private ToolStripMenuItem iconMenuDeleteFile;

		private ToolStripMenuItem iconMenuReport;

		private ToolStripMenuItem iconMenuProperties;

		private ImageList imageList1;

		private ToolTip toolTip1;

		private Label labelTitle;

		private Button ButtonUpload;

		private FlowLayoutPanel flowLayoutPanel1;

		private Panel panel1;

		private OpenFileDialog openFileDialog1;

		private TreeView treeView1;

		private ContextMenuStrip contextMenuFolderStrip;

		private ToolStripMenuItem iconMenuItemFolderDelete;

		private ToolStripMenuItem MenuItemFolderProperties;

		private ToolStripMenuItem iconMenuItemNewFolder;

		private ToolStripMenuItem iconMenuItemFolderRename;

		private ToolStripMenuItem iconMenuItemDownload;

		private WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser betterFolderBrowser1;

		private Button ButtonUploadFolder;

		private ToolStripMenuItem MenuFolderDownload;

		private ToolStripMenuItem MenuItemShareFile;

		private ToolStripMenuItem MenuItemFolderShare;

		private ToolStripMenuItem MenuItemCopy;

		private ToolStripMenuItem MenuItemPaste;

		private SplitContainer splitContainer1;

		private Button btnRefresh;

		private Button buttonGrid;

		private Button btnList;

		private ImageList imageListButtons;

		public AllFiles()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds a repeating 5000 ms timer. AutoReset keeps it firing until it is disabled, and
		/// Enabled is set last so that the handler is already attached when it starts.
		/// </summary>
		private void InitializeTimer()
		{
			_timer = new System.Timers.Timer();
			_timer.Interval = 5000;
			_timer.Elapsed += TimerElapsed;
			_timer.AutoReset = true;
			_timer.Enabled = true;
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread because no
		/// SynchronizingObject is set, so this work must not touch form controls. Since the method
		/// is async void, an exception from the task has no caller to catch it.
		/// </summary>
		private async void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			// Call PerformBackgroundTask asynchronously
			await Task.Run(() => PerformBackgroundTask());
		}

		private void PerformBackgroundTask()
		{
			string message = string.Format("Background task running at {0}", DateTime.Now);
			Console.WriteLine(message);
		}

		/// <summary>
		/// Requires fileDetails and lf to be set beforehand. It stores the selected file's aRecord
		/// as the only entry of file_list and then closes the loader.
		/// </summary>
		private void LoaderLoadDownloadFile(object sender, EventArgs e)
		{
			string aRecord = fileDetails.aRecord;
			file_list = new string[] { aRecord };

			lf.Close();
		}

		/// <summary>
		/// Deletes either the tree folder's whole subtree or each selected list file from the
		/// database, and then updates the view that was acted on.
		/// </summary>
		private void LoaderLoadDeleteFile()
		{
			string aRecord = fileDetails.aRecord;

			Database db = new Database();

			// Type 0 tags come from tree folder nodes and type 1 from list items. The folder menu
			// sets the tree's folder, and the list acts only on a selection, which sets its file.
			if (fileDetails.type == 0)
			{
				DataTable dt_folders = db.GetAllSubFolders(fileDetails.Id);

				// The query returns one row per folder of the subtree, joined here into the comma
				// list that DeleteAllSubFilesnFolders takes.
				string all_folders = string.Join(",", dt_folders.Rows.Cast<DataRow>().Select(row => row["folder_id"].ToString()));

				Console.WriteLine("Folders to be deleted: " + all_folders);

				db.DeleteAllSubFilesnFolders(all_folders);

				// Removes just this node instead of rebuilding the tree.
				// iconMenuItemFolderDelete_Click took fileDetails from this same SelectedNode.
				treeView1.SelectedNode.Remove();
			}
			else
			{
				foreach (ListViewItem listitem in listView1.SelectedItems)
				{
					if (listitem.Tag != null)
					{
						TagFileFolder temptag = (TagFileFolder)listitem.Tag;

						file_list = new string[] { temptag.aRecord };
						// Files are deleted one at a time by Id, and the list is reloaded from
						// Global.CurrentFolder after each one.
						db.DeleteFile(temptag.Id);

						populateData("folder", 0);
					}
				}
			}
		}

		private byte getBlockLengthIndex(int CurrentBlockLengthValue)
		{
			int[] block_length = new int[11] { 1024, 2048, 4096, 8129, 16384, 32786, 65536, 131072, 262144, 524288, 1048576 };

			int counter = 0;

			return Convert.ToByte(counter);
		}

		/// <summary>
		/// Records a finished upload. It inserts a File row built from fileinfo, the current
		/// folder's Global settings, aRecord, blockSize and reportUrl, then one BtoZRecords row for
		/// each B2ZRecords entry. fileinfo, B2ZRecords, file_list and lf must all be set before it
		/// runs.
		/// </summary>
		private void LoaderLoadUploadFile(object sender, EventArgs e)
		{
			Console.WriteLine("LoaderLoadUploadFile Start: " +file_list[0]);

			// calculate block length
			byte block_length_count = 0;

			// Maps the block-length mode to a count: "Manual" uses getBlockLengthIndex,
			// "Automatic" gives 11 and "Random" gives 12; any other mode leaves 0.
			if (Global.CurrentFolderBlockLength == "Manual") {
				block_length_count = getBlockLengthIndex(Global.CurrentFolderBlockLengthValue);
			}

			if (Global.CurrentFolderBlockLength == "Automatic")
			{
				block_length_count = 11;
			}

			if (Global.CurrentFolderBlockLength == "Random")
			{
				block_length_count = 12;
			}

			//end of calculation

			Console.WriteLine("Before upload: " + file_list[0]);


			Console.WriteLine("after: " + blockSize.ToString());

			Console.WriteLine(file_list[0]);
			Console.WriteLine(aRecord);
			Console.WriteLine(blockSize);
			Console.WriteLine(B2ZRecords.Length);

			Database db = new Database();
			// The name loses its extension and the extension loses its dot: for report.final.pdf
			// the name is report.final and the extension is pdf.
			Models.File file = new Models.File(Path.GetFileNameWithoutExtension(fileinfo.Name), fileinfo.Extension.Replace(".", ""), fileinfo.Length, Global.CurrentFolderBlockLength, Global.CurrentFolderBlockLengthValue, (int)Global.CurrentFolderEncryptionType, "256", B2ZRecords.Length, blockSize, Global.CurrentFolder, 1, aRecord, 0, 0, reportUrl, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "");

			// InsertFile returns the new file id, and every BtoZRecords row below is linked to it.
			int file_id = db.InsertFile(file);

			if (B2ZRecords.Length != 0)
			{
				foreach (var i in B2ZRecords) {
					Models.BtoZRecords btozrecords = new Models.BtoZRecords(file_id, i, blockSize);
					db.InsertBtoZRecords(btozrecords);
				}
			}

			lf.Close();
		}

		/// <summary>
		/// Publishes the progress fields to Global. Convert.ToInt32 rounds half to even, so 42.5
		/// becomes 42 and 43.5 becomes 44.
		/// </summary>
		private void UploadProgress()
		{
			Console.WriteLine("UploadProgress: " + encoding_progress_out.ToString());
			Global.FileProgress = Convert.ToInt32(encoding_progress_out);
			Global.FileProgressTotalBlocks = total_blocks;
			Global.FileProgressBlocksCompleted = blocks_completed;
		}

		/// <summary>
		/// Rebuilds both tree branches from the database. Each top-level folder gets its child
		/// folders as untagged, name-only nodes, which give it an expand glyph;
		/// treeView1_BeforeExpand replaces those nodes with tagged ones when the folder opens. Each
		/// contact group is then added with its contacts.
		/// </summary>
		private void populateTreeViewFolders()
		{
			// Only the children are cleared, so the two root nodes from InitializeComponent stay
			// at indices 0 and 1.
			treeView1.Nodes[0].Nodes.Clear();
			treeView1.Nodes[1].Nodes.Clear();

			Database db = new Database();
			DataTable dt = db.GetFolders();

			

			foreach (DataRow row in dt.Rows)
			{


				TreeNode treeNode = new TreeNode(row["folder_name"].ToString());
				DataTable dt_child = db.GetFolders(Convert.ToInt32(row["folder_id"]));
				if (dt_child.Rows.Count > 0)
				{
					foreach (DataRow row_child in dt_child.Rows)
					{
						treeNode.Nodes.Add(row_child["folder_name"].ToString());
					}
				}

				treeNode.Tag = new TagFileFolder()
				{
					Id = Convert.ToInt32(row["folder_id"]),
					name = row["folder_name"].ToString(),
					blockLength = row["block_length"].ToString(),
					blockLengthValue = Convert.ToInt32(row["block_length_value"]),
					encryptionType = Convert.ToByte(row["encryption_type"]),
					type = 0
				};

				treeView1.Nodes[0].Nodes.Add(treeNode);
			}
			// n is the index of the group node just added under Nodes[1]. It stays aligned because
			// that branch was cleared and each group adds exactly one node.
			int n = 0;
			DataTable dtContactGroup = db.GetContactGroups();
			foreach (DataRow row in dtContactGroup.Rows)
			{
				TreeNode treeNode = new TreeNode(row["contact_group_name"].ToString());

				// Groups are tagged with type 0 and contacts with type 1. treeView1_AfterSelect
				// loads shared files only for type 1.
				treeNode.Tag = new TagContact()
				{
					Id = Convert.ToInt32(row["contact_group_id"]),
					name = row["contact_group_name"].ToString(),
					email = "",
					group_name = "",
					type = 0
				};
				treeView1.Nodes[1].Nodes.Add(treeNode);

				DataTable dt_child = db.GetContacts(Convert.ToInt32(row["contact_group_id"]), "true");
				foreach (DataRow row_child in dt_child.Rows)
				{
					TreeNode child_treeNode = new TreeNode(row_child["contact_name"].ToString());
					child_treeNode.Tag = new TagContact()
					{
						Id = Convert.ToInt32(row_child["contact_id"]),
						name = row_child["contact_name"].ToString(),
						email = row_child["email"].ToString(),
						group_name = row_child["contact_group_name"].ToString(),
						type = 1
					};
					treeView1.Nodes[1].Nodes[n].Nodes.Add(child_treeNode);
				}
				n++;
			}

			// With no current folder, both roots are opened. Otherwise the snapshot saved by
			// treeView1_AfterExpand is reapplied, so a rebuild keeps the folders the user had
			// open.
			if (Global.CurrentFolder == 0)
			{
				treeView1.Nodes[0].Expand();
				treeView1.Nodes[1].Expand();

			}
			else
			{
				treeView1.Nodes.SetExpansionState(Global.savedExpansionState);
			}
		}

		private void iconMenuDeleteFile_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count > 0)
			{
				deleteFileFolder();
			}
		}

		/// <summary>
		/// isFile blocks the report for folder tags, and an empty reportURL gives the error message
		/// instead.
		/// </summary>
		private void iconMenuReport_Click(object sender, EventArgs e)
		{
			if (fileDetails.reportURL != "" && isFile)
			{
				System.Diagnostics.Process.Start(fileDetails.reportURL);
			}
			else
			{
				MessageBox.Show("Unable to generate report.");
			}
		}

		private void iconMenuProperties_Click(object sender, EventArgs e)
		{
			FileDetails fileDetailsDialog = new FileDetails();
			// Global.FileSelected is set from the last list selection before the modal dialog
			// opens.
			Global.FileSelected = selected_fileDetails.Id;
			Console.WriteLine(Global.FileSelected.ToString() + " ----------------------------");
			Console.WriteLine(fileDetails.Id.ToString() + " " + fileDetails.name);
			fileDetailsDialog.ShowDialog();
			fileDetailsDialog.Dispose();
		}

		/// <summary>
		/// ItemSelectionChanged fires on deselection as well as selection, so the tag of whichever
		/// item changed last becomes fileDetails.
		/// </summary>
		private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.Item.Tag != null)
			{
				fileDetails = (TagFileFolder)e.Item.Tag;
				selected_fileDetails = (TagFileFolder)e.Item.Tag;

				if (fileDetails.type == 0)
				{
					isFile = false;
					contextMenuStripFile.Items["iconMenuReport"].Visible = false;
					contextMenuStripFile.Items["iconMenuMarkFavourite"].Visible = false;
				}
				else
				{
					Console.WriteLine(fileDetails.Id.ToString() + " " + fileDetails.name);

					isFile = true;
					contextMenuStripFile.Items["iconMenuReport"].Visible = true;
				}

			}
		}

		/// <summary>
		/// Asks the user first; answering No changes nothing. On Yes it resets the Global progress
		/// counters, marks the loader type as "delete" and deletes synchronously.
		/// </summary>
		private void deleteFileFolder()
		{
			DialogResult selectedButton = MessageBox.Show("Do you really want to delete this file?", "Delete File", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (selectedButton == DialogResult.Yes)
			{
				Global.loaderType = "delete";
				Global.FileProgress = 0;
				Global.FileProgressTotalBlocks = 0;
				Global.FileProgressBlocksCompleted = 0;
				LoaderLoadDeleteFile();
			}
		}

		private void iconMenuItemFolderDelete_Click(object sender, EventArgs e)
		{
			// Taking fileDetails from the selected tree node sends LoaderLoadDeleteFile down its
			// type 0 subtree branch.
			fileDetails = (TagFileFolder)treeView1.SelectedNode.Tag;
			deleteFileFolder();
		}

		private void MenuItemFolderProperties_Click(object sender, EventArgs e)
		{
			FolderDetails folderDetailsDialog = new FolderDetails();
			// Uses fileDetails, which is the last tag selected in either view.
			Global.FolderSelected = fileDetails.Id;
			folderDetailsDialog.ShowDialog();
			folderDetailsDialog.Dispose();
		}

		/// <summary>
		/// ShowDialog blocks until the dialog closes, and the FormClosing handler rebuilds the tree
		/// before Dispose runs.
		/// </summary>
		private void iconMenuItemNewFolder_Click(object sender, EventArgs e)
		{
			Form newFolderDialog = new FormFolder();
			newFolderDialog.FormClosing += new FormClosingEventHandler(newFolderDialogFormClosing);
			newFolderDialog.ShowDialog();
			newFolderDialog.Dispose();

		}

		private void iconMenuItemFolderRename_Click(object sender, EventArgs e)
		{
			treeView1.SelectedNode.BeginEdit();
		}

		/// <summary>
		/// A left-button drag moves and a right-button drag copies. The TreeNode itself is the
		/// payload, and treeView1_DragDrop reads it back by type.
		/// </summary>
		private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DoDragDrop(e.Item, DragDropEffects.Move);
			}
			else if (e.Button == MouseButtons.Right)
			{
				DoDragDrop(e.Item, DragDropEffects.Copy);
			}



		}

		private void treeView1_DragEnter(object sender, DragEventArgs e)
		{
			// Accepts whatever effect the source offers, so both tree drags and list drags can
			// enter.
			e.Effect = e.AllowedEffect;
		}

		private void treeView1_DragOver(object sender, DragEventArgs e)
		{
			// The code only allows drops over the TreeView itself, 
			// So the drag coordinates have to be converted to relative client coordinates.
			Point targetPoint = treeView1.PointToClient(new Point(e.X, e.Y));
			// Select the node at the current location, if there is one
			TreeNode targetNode = treeView1.GetNodeAt(targetPoint);
			if (targetNode != null)
			{
				// Setting SelectedNode raises AfterSelect, which changes Global.CurrentFolder and
				// reloads the list while the drag is still going.
				treeView1.SelectedNode = targetNode;
			}
		}


		/// <summary>
		/// On a move, re-parents a folder in the database and rebuilds the tree. On a copy, it only
		/// clones the node in the tree.
		/// </summary>
		private void dragdropFoldertoFolder(TreeNode draggedNode, TreeNode targetNode, DragEventArgs e)
		{

			// Get the node at the current location
			// See if a node is currently selected 
			// A drop on empty tree space, on a contact or group node, or of a node that is not a
			// folder moves nothing.
			if (targetNode != null && !(targetNode.Tag is TagContact) && draggedNode.Tag is TagFileFolder && !draggedNode.Equals(targetNode) && !ContainsNode(draggedNode, targetNode))
			{
				if (e.Effect == DragDropEffects.Move)
				{
					TagFileFolder targetfolder = (TagFileFolder)targetNode.Tag;
					TagFileFolder draggedFolder = (TagFileFolder)draggedNode.Tag;

					// Root nodes have no Tag and are not TagContact, so a drop on either root
					// casts null here and moves the folder to the top level (parent 0).
					if (targetfolder == null)
					{
						Global.moveFolder(draggedFolder.Id, 0);
					}
					else
					{
						Global.moveFolder(draggedFolder.Id, targetfolder.Id);
					}


					populateTreeViewFolders();
				}
				else if (e.Effect == DragDropEffects.Copy)
				{
					// Do a copy
					targetNode.Nodes.Add((TreeNode)draggedNode.Clone());
				}
				targetNode.Expand();
			}


		}

		private void dragdropFiletoFolder(ListViewItem draggedItem, TreeNode targetNode, DragEventArgs e)
		{

			// Get the node at the current location
			// See if a node is currently selected 
			if (e.Effect == DragDropEffects.Move)
			{
				if (draggedItem != null)
				{
					// Default object ToString returns the full type name. The check therefore
					// holds only while TagFileFolder keeps that name and namespace and does not
					// override ToString. Contact nodes carry TagContact and fail it, and so do a
					// root node (no Tag) and empty tree space (no node).
					if (targetNode?.Tag?.ToString() == "ArmorGuard.TagFileFolder" && draggedItem.Tag.ToString() == "ArmorGuard.TagFileFolder")
					{
						TagFileFolder targetfolder = (TagFileFolder)targetNode.Tag;
						TagFileFolder fileItem = (TagFileFolder)draggedItem.Tag;

						// populateData reloads the list for Global.CurrentFolder, which
						// treeView1_DragOver changes as it selects the folder nodes it passes
						// over.
						Global.moveFile(fileItem.Id, targetfolder.Id);
						populateData("folder", 0);
					}
				}
			}
			else if (e.Effect == DragDropEffects.Copy)
			{
				// Do a copy
				targetNode.Nodes.Add((TreeNode)draggedItem.Clone());
			}

		}

		private void treeView1_DragDrop(object sender, DragEventArgs e)
		{

			// See if a node is currently selected 
			Point targetPoint = treeView1.PointToClient(new Point(e.X, e.Y));
			// Select the node at the current location
			TreeNode targetNode = treeView1.GetNodeAt(targetPoint);

			// GetData returns null for a type the payload does not contain, so at most one of
			// these two is expected to be set.
			ListViewItem[] draggedItems = (ListViewItem[])e.Data.GetData(typeof(ListViewItem[]));
			TreeNode draggedNode = (TreeNode)e.Data.GetData(typeof(TreeNode));

			if (draggedItems != null)
			{
				dragdropControl = "listview";
			}

			if (draggedNode != null)
			{
				dragdropControl = "treeview";
			}


			if (dragdropControl == "treeview")
			{
				dragdropFoldertoFolder(draggedNode, targetNode, e);
			}
			else
			{
				// When no ListViewItem[] was found, the empty array makes this loop do nothing.
				foreach (ListViewItem draggedItem in draggedItems ?? new ListViewItem[0])
				{
					dragdropFiletoFolder(draggedItem, targetNode, e);
				}
			}
		}

		/// <summary>
		/// Walks up from node2 through its parents. It returns true as soon as it reaches node1 and
		/// false at a root. For A &gt; B &gt; C, ContainsNode(A, C) checks B and then A and returns
		/// true, which stops a folder from being dropped into its own subtree.
		/// </summary>
		private bool ContainsNode(TreeNode node1, TreeNode node2)
		{
			// This method checks that node2 is not a child node of node1
			if (node2.Parent == null)
				return false;
			if (node2.Parent.Equals(node1))
				return true;
			return ContainsNode(node1, node2.Parent);
		}

		/// <summary>
		/// Handles a drop onto another item in the list. Only the first dragged item, [0], is
		/// considered.
		/// </summary>
		private void listView1_DragDrop(object sender, DragEventArgs e)
		{

			Point targetPoint = listView1.PointToClient(new Point(e.X, e.Y));
			ListViewHitTestInfo info = listView1.HitTest(targetPoint);

			// A drop on empty list space hits no item and does nothing.
			if (info.Item != null)
			{
				ListViewItem draggedItem = ((ListViewItem[])e.Data.GetData(typeof(ListViewItem[])))[0];

				TagFileFolder fileItem = (TagFileFolder)draggedItem.Tag;  //1 file and 0 for folder
				TagFileFolder fileToMoveTo = (TagFileFolder)info.Item.Tag;
				//File can only be moved inside the folder but not the other way around
				if (!(fileItem.type == 1 && fileToMoveTo.type == 1))
				{
					//folder into folder
					if (fileItem.type == 0 && fileToMoveTo.type == 0 && fileItem.Id != fileToMoveTo.Id)
					{
						Global.moveFolder(fileItem.Id, fileToMoveTo.Id);
					}

					//file into folder
					if (fileItem.type == 1 && fileToMoveTo.type == 0)
					{
						Global.moveFile(fileItem.Id, fileToMoveTo.Id);
					}

					populateData("folder", 0);
				}
			}
		}

		private void listView1_DragEnter(object sender, DragEventArgs e)
		{
			if (privateDrag)
				e.Effect = e.AllowedEffect;
		}

		private void treeView1_DragLeave(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Only expansions update the snapshot; collapsing a node does not.
		/// </summary>
		private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
		{
			Global.savedExpansionState = treeView1.Nodes.GetExpansionState();
		}


		private void contextMenuStripFile_MouseClick(object sender, MouseEventArgs e)
		{
			contextMenuStripFile.Close();
		}

		private void contextMenuStripFile_Click(object sender, EventArgs e)
		{
			contextMenuStripFile.Close();
		}

		// Recursively search contents of folders and files
		public void LoadDirectory(string Dir)
		{
			// Copies a local directory tree into the database. It creates a folder under
			// Global.CurrentFolder with the current folder's block and encryption settings, queues
			// that directory's files, and then recurses into its subdirectories.
			DirectoryInfo di = new DirectoryInfo(Dir);
			Database db = new Database();
			Models.Folder folder = new Models.Folder(0, di.Name, Global.CurrentFolderBlockLength, Global.CurrentFolderBlockLengthValue, (int)Global.CurrentFolderEncryptionType, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Global.CurrentFolder);

			// InsertFolder returns the new id, which is passed down as the parent of the next
			// level.
			folder_id = db.InsertFolder(folder);

			LoadFiles(Dir, folder_id);
			LoadSubDirectories(Dir, folder_id);
		}

		/// <summary>
		/// Works depth-first: a subdirectory's files are queued and its whole subtree is finished
		/// before the next subdirectory starts.
		/// </summary>
		private void LoadSubDirectories(string dir, int folderId)
		{
			string[] subdirs = Directory.GetDirectories(dir);
			Database db = new Database();
			foreach (string subdir in subdirs)
			{
				DirectoryInfo di = new DirectoryInfo(subdir);
				Models.Folder folder = new Models.Folder(0, di.Name, Global.CurrentFolderBlockLength, Global.CurrentFolderBlockLengthValue, (int)Global.CurrentFolderEncryptionType, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), folderId);

				folder_id = db.InsertFolder(folder);


				LoadFiles(subdir, folder_id);
				LoadSubDirectories(subdir, folder_id);
			}
		}

		// Add files to the queue from directory
		private void LoadFiles(string dir, int folderId)
		{
			// "*.*" matches every file directly in dir. Files in subdirectories are reached
			// through LoadSubDirectories.
			string[] Files = Directory.GetFiles(dir, "*.*");
			Database db = new Database();
			foreach (string file in Files)
			{
				FileInfo fi = new FileInfo(file);

				// Empty files are skipped without a message. ButtonUpload_Click refuses them with
				// a warning instead.
				if (fi.Length > 0)
				{
					Models.FileQueue file1 = new Models.FileQueue(0, 0, folderId, 0, 0, "", fi.FullName, Global.CurrentFolderBlockLength, Global.CurrentFolderBlockLengthValue, (int)Global.CurrentFolderEncryptionType, "Pending", 0, "");

					db.AddFileInQueue(file1);
				}
			}
		}


		private void ButtonUploadFolder_Click(object sender, EventArgs e)
		{
			// A folder upload needs an open folder. The duplicate-name check covers only the top
			// folder being added, because every folder under it is newly created.
			if (Global.CurrentFolder == 0)
			{
				MessageBox.Show("File must be uploaded into a folder. Create a new folder or open a folder for uploading.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				if (betterFolderBrowser1.ShowDialog() == DialogResult.OK)
				{
					// This local fileinfo hides the field of the same name, which keeps its
					// previous value.
					DirectoryInfo fileinfo = new DirectoryInfo(betterFolderBrowser1.SelectedPath);
					Console.WriteLine(fileinfo.Name);
					Database db = new Database();
					DataTable dataTable = db.ValidateFolderName(Global.CurrentFolder, fileinfo.Name);
					if (dataTable.Rows.Count > 0)
					{
						MessageBox.Show("Folder name already exist within the same parent directory.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						LoadDirectory(betterFolderBrowser1.SelectedPath);
						MessageBox.Show("Folder added to the queue successfully.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			}
		}

		private void MenuItemShare_Click(object sender, EventArgs e)
		{
			ShareForm shareform = new ShareForm();
			shareform.ShowDialog();
			shareform.Dispose();
		}

		private void MenuItemShareFile_Click(object sender, EventArgs e)
		{

			// Sets Global.FileSelected from fileDetails before the share dialog opens.
			Global.FileSelected = fileDetails.Id;
			ShareForm shareform = new ShareForm();
			shareform.ShowDialog();
			shareform.Dispose();
		}

		private void MenuItemCopy_Click(object sender, EventArgs e)
		{
			// AllFiles_Load disables Paste again whenever Global.getCopyFile returns 0.
			Global.setCopyFile(fileDetails.Id);
			MenuItemPaste.Enabled = true;
		}

		private void MenuItemPaste_Click(object sender, EventArgs e)
		{
			CopyFile copyForm = new CopyFile();
			copyForm.ShowDialog();
			copyForm.Dispose();
			// Paste is disabled whatever the dialog returns, so each Copy allows one Paste.
			// Reading DialogResult after Dispose works because the property only returns a stored
			// value.
			MenuItemPaste.Enabled = false;
			if (copyForm.DialogResult == DialogResult.OK)
			{
				MessageBox.Show("Success! File added to the queue.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void MenuFolderDownload_Click(object sender, EventArgs e)
		{
			Database db = new Database();
			// This query returns the whole subtree as one value in the first cell, unlike
			// GetAllSubFolders, which returns one row per folder. Rows[0] requires at least one
			// row.
			DataTable dtAllFolders = db.GetAllUnderTreeFolders(fileDetails.Id);

			string all_folders = dtAllFolders.Rows[0][0].ToString();

			// The download folder is created before the files are queued to its path.
			Global.createDownloadFolder();

			db.QueueAllSubFiles(all_folders, Global.getDownloadPath());





		}

		private void iconMenuMarkFavourite_Click(object sender, EventArgs e)
		{

		}

		private void listView1_KeyUp(object sender, KeyEventArgs e)
		{
			// Only selected files are deleted from the list, never the folder selected in the tree.
			if (e.KeyCode == Keys.Delete && listView1.SelectedItems.Count > 0)
			{
				deleteFileFolder();
			}
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			populateData("folder", 0);
		}

		private void buttonGrid_Click(object sender, EventArgs e)
		{
			// The chosen view is saved to user settings, and AllFiles_Load restores it next time.
			listView1.View = View.LargeIcon;
			Settings.Default.ViewType = "grid";
			Settings.Default.Save();
		}

		private void btnList_Click(object sender, EventArgs e)
		{
			listView1.View = View.Details;
			Settings.Default.ViewType = "list";
			Settings.Default.Save();
		}

		/// <summary>
		/// Queues each selected file for download into Global.getDownloadPath. Each row takes the
		/// block and encryption settings from the file's own tag rather than from the current
		/// folder; the loop variable hides the fileDetails field, which stays unchanged.
		/// </summary>
		private void iconMenuItemDownload_Click(object sender, EventArgs e)
		{
			Database db = new Database();
			foreach (ListViewItem listitem in listView1.SelectedItems)
			{
				if (listitem.Tag != null)
				{
					TagFileFolder fileDetails = (TagFileFolder)listitem.Tag;

					Models.FileQueue file = new Models.FileQueue(0, fileDetails.Id, Global.CurrentFolder, 1, 0, "", Global.getDownloadPath(), fileDetails.blockLength, fileDetails.blockLengthValue, fileDetails.encryptionType, "Pending", 0, "");
					db.AddFileInQueue(file);
				}
			}
		}

		private void AllFiles_DragEnter(object sender, DragEventArgs e)
		{
			Console.WriteLine(e.GetType() == typeof(TreeNode));
		}

		private void listView1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// DoDragDrop returns only after the drop or cancel, so privateDrag is true exactly
			// while this drag runs. listView1_DragEnter grants an effect only then, so drags from
			// outside the list get none. The one drag carries every selected item.
			privateDrag = true;

			Console.WriteLine("1");

			// The selection is copied into an array because both drop handlers read the payload as
			// ListViewItem[].
			myItems = new ListViewItem[listView1.SelectedItems.Count];
			int counter = 0;
			foreach (ListViewItem item in listView1.SelectedItems)
			{


				myItems[counter] = item;
				counter++;
			}

			listView1.DoDragDrop(myItems, DragDropEffects.Move);
			privateDrag = false;
		}

		/// <summary>
		/// Clears listView1 and refills it with either the current folder's files or the files a
		/// contact shares "with_me". contact_id is only used for the contact request.
		/// </summary>
		private void populateData(string requestType = "folder", int contact_id = 0)
		{
			listView1.Items.Clear();

			Database db = new Database();

			DataTable dt;

			if (requestType == "folder")
			{
				dt = db.GetFiles("", Global.CurrentFolder, "");
			}
			else
			{
				dt = db.GetFilesByContact("", contact_id, "with_me");
			}

			int type = 0;

			foreach (DataRow row in dt.Rows)
			{
				// The extension selects an image index: mp3 or mp2 gives 0, doc or docx 1, xls or
				// xlsx 4, zip 5, and txt, rtf, log and any other extension 3.
				switch (row["file_type"].ToString())
				{
					case "mp3":
					case "mp2":
						type = 0;
						break;

					case "doc":
					case "docx":
						type = 1;
						break;

					case "txt":
					case "rtf":
					case "log":
						type = 3;
						break;

					case "xls":
					case "xlsx":
						type = 4;
						break;

					case "zip":
						type = 5;
						break;

					default:
						type = 3;
						break;
				}

				ListViewItem item = new ListViewItem(row["file_name"].ToString(), type);
				// The sub-items follow listView1's column order after the name: block length,
				// cipher, date added, type and size.
				item.SubItems.Add(row["block_length"].ToString());
				item.SubItems.Add(Global.getCipherType(Convert.ToInt32(row["encryption_type"])));
				item.SubItems.Add(row["uploaded_on"].ToString());
				item.SubItems.Add(row["file_type"].ToString());
				item.SubItems.Add(CommonFunctions.FileSizeFormat(Convert.ToInt64(row["file_size"])));
				item.Tag = new TagFileFolder()
				{
					Id = Convert.ToInt32(row["file_id"]),
					name = row["file_name"].ToString(),
					file_type = row["file_type"].ToString(),
					aRecord = row["a_record"].ToString(),
					reportURL = row["report_url"].ToString(),
					blockLength = row["block_length"].ToString(),
					blockLengthValue = Convert.ToInt32(row["block_length_value"]),
					encryptionType = Convert.ToByte(row["encryption_type"]),
					type = 1
				};

				// A file whose customer_id differs from the signed-in user's gets a tooltip naming
				// who shared it, such as "report - Shared by <name>".
				if (row["customer_id"].ToString() != Global.getCurrentUserField("customer_id"))
				{
					item.ToolTipText = string.Format("{0} - Shared by {1}", row["file_name"].ToString(), row["name"].ToString());
				}
				else
				{
					item.ToolTipText = row["file_name"].ToString();
				}

				listView1.Items.Add(item);
			}
		}

		/// <summary>
		/// The order matters. The list is filled only if a folder was already current, the tree is
		/// built next, and if it has no folders, first-run setup runs before the breadcrumb is
		/// drawn.
		/// </summary>
		private void AllFiles_Load(object sender, EventArgs e)
		{
			treeView1.LabelEdit = true;
			if (Global.CurrentFolder > 0)
			{
				populateData("folder", 0);
			}

			if (Global.getCopyFile() == 0)
			{
				MenuItemPaste.Enabled = false;
			}

			if (Settings.Default.ViewType == "grid")
			{
				listView1.View = View.LargeIcon;
			}
			else
			{
				listView1.View = View.Details;
			}

			populateTreeViewFolders();

			if (treeView1.Nodes[0].Nodes.Count == 0)
			{
				Form initialsettingsDialog = new StartupSettings();
				initialsettingsDialog.ShowDialog();
				initialsettingsDialog.Dispose();
				Form newFolderDialog = new FormFolder();
				newFolderDialog.FormClosing += new FormClosingEventHandler(newFolderDialogFormClosing);
				// Without the control box, the first-run dialog has no title-bar close button.
				newFolderDialog.ControlBox = false;
				newFolderDialog.ShowDialog();
				newFolderDialog.Dispose();

			}

			CommonFunctions.breadcrumb(flowLayoutPanel1);
			
		}

		/// <summary>
		/// Loads folder children lazily. Each time a folder node expands, its children are replaced
		/// with freshly queried tagged folders, and each of those gets untagged grandchildren so it
		/// shows an expand glyph. The Tag checks skip roots and contact nodes.
		/// </summary>
		private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Tag != null)
			{
				if (e.Node.Tag.ToString() == "ArmorGuard.TagFileFolder")
				{
					TagFileFolder fileDetails = (TagFileFolder)e.Node.Tag;

					e.Node.Nodes.Clear();

					Database db = new Database();
					DataTable dt = db.GetFolders(fileDetails.Id);
					foreach (DataRow row in dt.Rows)
					{
						TreeNode treeNode = new TreeNode(row["folder_name"].ToString());
						DataTable dt_child = db.GetFolders(Convert.ToInt32(row["folder_id"]));
						if (dt_child.Rows.Count > 0)
						{
							foreach (DataRow row_child in dt_child.Rows)
							{
								treeNode.Nodes.Add(row_child["folder_name"].ToString());
							}
						}


						treeNode.Tag = new TagFileFolder()
						{
							Id = Convert.ToInt32(row["folder_id"]),
							name = row["folder_name"].ToString(),
							blockLength = row["block_length"].ToString(),
							blockLengthValue = Convert.ToInt32(row["block_length_value"]),
							encryptionType = Convert.ToByte(row["encryption_type"]),
							type = 0
						};

						e.Node.Nodes.Add(treeNode);
					}
				}
			}
		}

		private void listView1_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{

		}

		private void ButtonNewFolder_Click(object sender, EventArgs e)
		{
			Form newFolderDialog = new FormFolder();
			newFolderDialog.FormClosing += new FormClosingEventHandler(newFolderDialogFormClosing);
			newFolderDialog.ShowDialog();
			newFolderDialog.Dispose();
		}

		/// <summary>
		/// Rebuilds the tree whenever the dialog closes, whether or not a folder was created.
		/// </summary>
		private void newFolderDialogFormClosing(object sender, FormClosingEventArgs e)
		{
			populateTreeViewFolders();
		}

		/// <summary>
		/// Queues each picked file for upload into the current folder after three checks: a name
		/// remains once the extension is removed, the file is not empty, and no file with that base
		/// name exists in the folder.
		/// </summary>
		private void ButtonUpload_Click(object sender, EventArgs e)
		{
			byte uploaded = 0;
			if (Global.CurrentFolder == 0)
			{
				MessageBox.Show("File must be uploaded into a folder. Create a new folder or open a folder for uploading.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				if (openFileDialog1.ShowDialog() == DialogResult.OK)
				{
					Database db = new Database();
					foreach (string file in openFileDialog1.FileNames)
					{
						try
						{
							// Stored in the fileinfo field, which LoaderLoadUploadFile reads.
							fileinfo = new FileInfo(file);
							// A name like ".txt" leaves an empty base name. Both this check and
							// the size check return from the whole handler, so later files are not
							// queued and the success message is skipped.
							if (Path.GetFileNameWithoutExtension(fileinfo.Name) == "" || Path.GetFileNameWithoutExtension(fileinfo.Name) == " " || Path.GetFileNameWithoutExtension(fileinfo.Name) == ".")
							{
								MessageBox.Show("File name required.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return;
							}

							if (fileinfo.Length == 0)
							{
								MessageBox.Show("File with zero size cannot be uploaded.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return;
							}

							DataTable dt = db.ValidateFileName(Global.CurrentFolder, Path.GetFileNameWithoutExtension(fileinfo.Name));
							// A duplicate name skips only this file, and the loop continues.
							if (dt.Rows.Count > 0)
							{
								MessageBox.Show("Error! File name already exist.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
							}
							else
							{

								Models.FileQueue file1 = new Models.FileQueue(0, 0, Global.CurrentFolder, 0, 0, "", fileinfo.FullName, Global.CurrentFolderBlockLength, Global.CurrentFolderBlockLengthValue, (int)Global.CurrentFolderEncryptionType, "Pending", 0, "");
								db.AddFileInQueue(file1);
								// Records that at least one file was queued, which decides whether
								// the final message is shown.
								uploaded = 1;
							}



						}
						catch (SecurityException ex)
						{
							MessageBox.Show("Security error. Please contact your administrator for details.\n\n" +
											"Error message: " + ex.Message + "\n\n" +
											"Details (send to Support):\n\n" + ex.StackTrace
							);
						}
						catch (Exception ex)
						{
							// Substring keeps the leading backslash: C:\a\b.txt is shown as
							// \b.txt.
							MessageBox.Show("Cannot display the image: " + file.Substring(file.LastIndexOf('\\')) +
											". You may not have permission to read the file, or it may be corrupt.\n\n" +
											"Reported error: " + ex.Message);
						}
					}

					if (uploaded == 1)
					{
						MessageBox.Show("File(s) are added to the queue successfully.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}

				}

			}
		}

		private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{

			// Label is null when the user cancels the edit or leaves the text unchanged, and the
			// edit is then cancelled.
			if (e.Label != null)
			{
				// Root nodes, at level 0, can never be renamed.
				if (e.Node.Level > 0)
				{
					if (e.Label.Length > 0)
					{
						if (e.Label.IndexOfAny(new char[] { '@', '.', ',', '!' }) == -1)
						{
							string name = e.Label;
							Database db = new Database();
							TagFileFolder fileDetails = (TagFileFolder)e.Node.Tag;

							// Level-1 folders sit under a root node that has no TagFileFolder, so
							// their parent is 0. Deeper folders take their parent's Id, so the
							// duplicate check runs against siblings.
							int parent = 0;
							if (e.Node.Level > 0 && e.Node.Level != 1)
							{
								parent = ((TagFileFolder)e.Node.Parent.Tag).Id;
							}

							DataTable datatable = db.ValidateFolderName(parent, name);

							if (datatable.Rows.Count > 0)
							{
								e.CancelEdit = true;
								e.Node.BeginEdit();
								MessageBox.Show("Error! Folder name already exist.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Warning);

							}
							if (datatable.Rows.Count == 0)
							{
								// CancelEdit stays false here, so the TreeView keeps the new label
								// on the node once the database row is renamed.
								db.renameFolder(fileDetails.Id, name);
								MessageBox.Show("Success! Folder name renamed successfully.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
							}
						}
						else
						{
							/* Cancel the label edit action, inform the user, and 
							   place the node in edit mode again. */
							e.CancelEdit = true;
							MessageBox.Show("Invalid folder name.\n" +
							 "The invalid characters are: '@','.', ',', '!'", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
							e.Node.BeginEdit();

						}
					}
					else
					{
						/* Cancel the label edit action, inform the user, and 
						   place the node in edit mode again. */
						e.CancelEdit = true;
						MessageBox.Show("Folder name required.\nThe folder name cannot be blank",
						   "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
						e.Node.BeginEdit();


					}
				}
				else
				{
					e.CancelEdit = true;
				}
			}
			else
			{
				e.CancelEdit = true;
			}
		}

		private void treeView1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F2)
			{
				// F2 renames only nodes below the roots, using the level saved by
				// treeView1_AfterSelect.
				if (treeviewFolderLevel > 0)
				{
					treeView1.SelectedNode.BeginEdit();
				}
			}
		}

		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			treeviewFolderLevel = e.Node.Level;

			// Every selection first clears the current folder, so only a folder node leaves one
			// set. The menu indices follow contextMenuFolderStrip's order: New Folder, Paste,
			// Rename, Download, Share, Delete, Properties.
			Global.CurrentFolder = 0;
			if (e.Node.Tag != null)
			{
				if (e.Node.Tag.ToString() == "ArmorGuard.TagFileFolder")
				{
					if (e.Node.Level == 0)
					{
						contextMenuFolderStrip.Items[0].Visible = true;
						contextMenuFolderStrip.Items[1].Visible = false;
						contextMenuFolderStrip.Items[2].Visible = false;
						contextMenuFolderStrip.Items[3].Visible = false;
						contextMenuFolderStrip.Items[4].Visible = false;
						contextMenuFolderStrip.Items[5].Visible = false;
						contextMenuFolderStrip.Items[6].Visible = false;

					}
					else
					{
						contextMenuFolderStrip.Items[0].Visible = true;
						contextMenuFolderStrip.Items[1].Visible = true;
						contextMenuFolderStrip.Items[2].Visible = true;
						contextMenuFolderStrip.Items[3].Visible = true;
						contextMenuFolderStrip.Items[4].Visible = true;
						contextMenuFolderStrip.Items[5].Visible = true;
						contextMenuFolderStrip.Items[6].Visible = true;
					}

					fileDetails = (TagFileFolder)e.Node.Tag;

					// The folder's block and encryption settings become the Global defaults that
					// uploads and folder imports use.
					Global.CurrentFolder = fileDetails.Id;
					Global.CurrentFolderBlockLength = fileDetails.blockLength;
					Global.CurrentFolderBlockLengthValue = fileDetails.blockLengthValue;
					Global.CurrentFolderEncryptionType = fileDetails.encryptionType;

					CommonFunctions.breadcrumb(flowLayoutPanel1);

					populateData("folder", 0);
				}
				else
				{
					contextMenuFolderStrip.Items[0].Visible = false;
					contextMenuFolderStrip.Items[1].Visible = false;
					contextMenuFolderStrip.Items[2].Visible = false;
					contextMenuFolderStrip.Items[3].Visible = false;
					contextMenuFolderStrip.Items[4].Visible = false;
					contextMenuFolderStrip.Items[5].Visible = false;
					contextMenuFolderStrip.Items[6].Visible = false;
					contextMenuFolderStrip.Visible = false;

					contactTag = (TagContact)e.Node.Tag;
					// A contact group (type 0) leaves the list as it was; only a contact (type 1)
					// loads its shared files.
					if (contactTag.type == 1)
					{
						populateData("contact", contactTag.Id);
					}
				}
			}
			else
			{
				// Root nodes have no Tag, and only New Folder is offered for them.
				contextMenuFolderStrip.Items[0].Visible = true;
				contextMenuFolderStrip.Items[1].Visible = false;
				contextMenuFolderStrip.Items[2].Visible = false;
				contextMenuFolderStrip.Items[3].Visible = false;
				contextMenuFolderStrip.Items[4].Visible = false;
				contextMenuFolderStrip.Items[5].Visible = false;
				contextMenuFolderStrip.Items[6].Visible = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the image lists, tooltip, context menus and folder browser that
			// InitializeComponent creates with it.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(AllFiles));
			TreeNode treeNode = new TreeNode("My Files");
			TreeNode treeNode2 = new TreeNode("Shared with me");
			imageListLarge = new ImageList(components);
			columnSize = new ColumnHeader();
			columnType = new ColumnHeader();
			columnDateAdded = new ColumnHeader();
			columnEncryptionType = new ColumnHeader();
			columnBlockLength = new ColumnHeader();
			columnName = new ColumnHeader();
			listView1 = new ListView();
			contextMenuStripFile = new ContextMenuStrip(components);
			iconMenuMarkFavourite = new ToolStripMenuItem();
			MenuItemCopy = new ToolStripMenuItem();
			iconMenuItemDownload = new ToolStripMenuItem();
			MenuItemShareFile = new ToolStripMenuItem();
			iconMenuDeleteFile = new ToolStripMenuItem();
			iconMenuReport = new ToolStripMenuItem();
			iconMenuProperties = new ToolStripMenuItem();
			imageList1 = new ImageList(components);
			toolTip1 = new ToolTip(components);
			btnList = new Button();
			buttonGrid = new Button();
			btnRefresh = new Button();
			labelTitle = new Label();
			flowLayoutPanel1 = new FlowLayoutPanel();
			panel1 = new Panel();
			ButtonUploadFolder = new Button();
			imageListButtons = new ImageList(components);
			ButtonUpload = new Button();
			openFileDialog1 = new OpenFileDialog();
			treeView1 = new TreeView();
			contextMenuFolderStrip = new ContextMenuStrip(components);
			iconMenuItemNewFolder = new ToolStripMenuItem();
			MenuItemPaste = new ToolStripMenuItem();
			iconMenuItemFolderRename = new ToolStripMenuItem();
			MenuFolderDownload = new ToolStripMenuItem();
			MenuItemFolderShare = new ToolStripMenuItem();
			iconMenuItemFolderDelete = new ToolStripMenuItem();
			MenuItemFolderProperties = new ToolStripMenuItem();
			betterFolderBrowser1 = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser(components);
			splitContainer1 = new SplitContainer();
			contextMenuStripFile.SuspendLayout();
			panel1.SuspendLayout();
			contextMenuFolderStrip.SuspendLayout();
			((ISupportInitialize)splitContainer1).BeginInit();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			SuspendLayout();
			imageListLarge.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("imageListLarge.ImageStream");
			imageListLarge.TransparentColor = Color.Transparent;
			imageListLarge.Images.SetKeyName(0, "folder.png");
			imageListLarge.Images.SetKeyName(1, "word.png");
			imageListLarge.Images.SetKeyName(2, "pdf.png");
			imageListLarge.Images.SetKeyName(3, "txt.png");
			imageListLarge.Images.SetKeyName(4, "xls.png");
			imageListLarge.Images.SetKeyName(5, "zip.png");
			columnSize.Text = "Size";
			columnSize.Width = 180;
			columnType.Text = "Type";
			columnType.Width = 150;
			columnDateAdded.Text = "Date Added";
			columnDateAdded.Width = 250;
			columnEncryptionType.Text = "Cipher Type";
			columnEncryptionType.Width = 0;
			columnBlockLength.Text = "Encoding Type";
			columnBlockLength.Width = 220;
			columnName.Text = "Name";
			columnName.Width = 400;
			listView1.AllowDrop = true;
			listView1.BackColor = Color.FromArgb(22, 29, 49);
			listView1.BorderStyle = BorderStyle.None;
			listView1.Columns.AddRange(new ColumnHeader[]
			{
				columnName,
				columnBlockLength,
				columnEncryptionType,
				columnDateAdded,
				columnType,
				columnSize
			});
			listView1.ContextMenuStrip = contextMenuStripFile;
			listView1.Dock = DockStyle.Fill;
			listView1.Font = new Font("Microsoft Sans Serif", 12f);
			listView1.ForeColor = Color.White;
			listView1.FullRowSelect = true;
			listView1.HideSelection = false;
			listView1.LargeImageList = imageListLarge;
			listView1.Location = new Point(0, 0);
			listView1.Margin = new Padding(2);
			listView1.Name = "listView1";
			listView1.ShowItemToolTips = true;
			listView1.Size = new Size(929, 751);
			listView1.SmallImageList = imageList1;
			listView1.TabIndex = 21;
			listView1.UseCompatibleStateImageBehavior = false;
			listView1.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(listView1_DrawColumnHeader);
			listView1.ItemDrag += new ItemDragEventHandler(listView1_ItemDrag);
			listView1.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(listView1_ItemSelectionChanged);
			listView1.DragDrop += new DragEventHandler(listView1_DragDrop);
			listView1.DragEnter += new DragEventHandler(listView1_DragEnter);
			listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
			contextMenuStripFile.Font = new Font("Segoe UI", 11f);
			contextMenuStripFile.ImageScalingSize = new Size(24, 24);
			contextMenuStripFile.Items.AddRange(new ToolStripItem[]
			{
				iconMenuMarkFavourite,
				MenuItemCopy,
				iconMenuItemDownload,
				MenuItemShareFile,
				iconMenuDeleteFile,
				iconMenuReport,
				iconMenuProperties
			});
			contextMenuStripFile.Name = "contextMenuStripFile";
			contextMenuStripFile.Size = new Size(220, 256);
			contextMenuStripFile.Click += new EventHandler(contextMenuStripFile_Click);
			contextMenuStripFile.MouseClick += new MouseEventHandler(contextMenuStripFile_MouseClick);
			iconMenuMarkFavourite.Name = "iconMenuMarkFavourite";
			iconMenuMarkFavourite.Size = new Size(219, 36);
			iconMenuMarkFavourite.Text = "Mark Favorite";
			iconMenuMarkFavourite.Visible = false;
			iconMenuMarkFavourite.Click += new EventHandler(iconMenuMarkFavourite_Click);
			MenuItemCopy.Name = "MenuItemCopy";
			MenuItemCopy.Size = new Size(219, 36);
			MenuItemCopy.Text = "Copy";
			MenuItemCopy.Click += new EventHandler(MenuItemCopy_Click);
			iconMenuItemDownload.Name = "iconMenuItemDownload";
			iconMenuItemDownload.Size = new Size(219, 36);
			iconMenuItemDownload.Text = "Download";
			iconMenuItemDownload.Click += new EventHandler(iconMenuItemDownload_Click);
			MenuItemShareFile.Name = "MenuItemShareFile";
			MenuItemShareFile.Size = new Size(219, 36);
			MenuItemShareFile.Text = "Share";
			MenuItemShareFile.Click += new EventHandler(MenuItemShareFile_Click);
			iconMenuDeleteFile.Name = "iconMenuDeleteFile";
			iconMenuDeleteFile.Size = new Size(219, 36);
			iconMenuDeleteFile.Text = "Delete";
			iconMenuDeleteFile.Click += new EventHandler(iconMenuDeleteFile_Click);
			iconMenuReport.Name = "iconMenuReport";
			iconMenuReport.Size = new Size(219, 36);
			iconMenuReport.Text = "Report";
			iconMenuReport.Click += new EventHandler(iconMenuReport_Click);
			iconMenuProperties.Name = "iconMenuProperties";
			iconMenuProperties.Size = new Size(219, 36);
			iconMenuProperties.Text = "Properties";
			iconMenuProperties.Click += new EventHandler(iconMenuProperties_Click);
			imageList1.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("imageList1.ImageStream");
			imageList1.TransparentColor = Color.Transparent;
			imageList1.Images.SetKeyName(0, "folder.png");
			imageList1.Images.SetKeyName(1, "word.png");
			imageList1.Images.SetKeyName(2, "pdf.png");
			imageList1.Images.SetKeyName(3, "txt.png");
			imageList1.Images.SetKeyName(4, "xls.png");
			imageList1.Images.SetKeyName(5, "zip.png");
			imageList1.Images.SetKeyName(6, "home.png");
			toolTip1.AutomaticDelay = 200;
			btnList.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			btnList.FlatAppearance.BorderColor = Color.FromArgb(199, 152, 54);
			btnList.FlatAppearance.BorderSize = 0;
			btnList.FlatStyle = FlatStyle.Flat;
			btnList.ForeColor = Color.FromArgb(199, 152, 54);
			btnList.Image = Resources.list;
			btnList.Location = new Point(816, 19);
			btnList.Name = "btnList";
			btnList.Padding = new Padding(5);
			btnList.Size = new Size(51, 40);
			btnList.TabIndex = 8;
			toolTip1.SetToolTip(btnList, "List View");
			btnList.UseVisualStyleBackColor = true;
			btnList.Click += new EventHandler(btnList_Click);
			buttonGrid.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			buttonGrid.FlatAppearance.BorderColor = Color.FromArgb(199, 152, 54);
			buttonGrid.FlatAppearance.BorderSize = 0;
			buttonGrid.FlatStyle = FlatStyle.Flat;
			buttonGrid.ForeColor = Color.FromArgb(199, 152, 54);
			buttonGrid.Image = Resources.grid;
			buttonGrid.Location = new Point(750, 18);
			buttonGrid.Name = "buttonGrid";
			buttonGrid.Padding = new Padding(5);
			buttonGrid.Size = new Size(40, 40);
			buttonGrid.TabIndex = 7;
			toolTip1.SetToolTip(buttonGrid, "Grid View");
			buttonGrid.UseVisualStyleBackColor = true;
			buttonGrid.Click += new EventHandler(buttonGrid_Click);
			btnRefresh.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			btnRefresh.FlatAppearance.BorderColor = Color.FromArgb(199, 152, 54);
			btnRefresh.FlatAppearance.BorderSize = 0;
			btnRefresh.FlatStyle = FlatStyle.Flat;
			btnRefresh.ForeColor = Color.FromArgb(199, 152, 54);
			btnRefresh.Image = Resources.refresh_cw;
			btnRefresh.Location = new Point(672, 14);
			btnRefresh.Name = "btnRefresh";
			btnRefresh.Padding = new Padding(5);
			btnRefresh.Size = new Size(50, 50);
			btnRefresh.TabIndex = 6;
			toolTip1.SetToolTip(btnRefresh, "Refresh Folder");
			btnRefresh.UseVisualStyleBackColor = true;
			btnRefresh.Click += new EventHandler(btnRefresh_Click);
			labelTitle.Font = new Font("Microsoft Sans Serif", 12.25f);
			labelTitle.ForeColor = Color.White;
			labelTitle.Location = new Point(10, 10);
			labelTitle.Margin = new Padding(0);
			labelTitle.Name = "labelTitle";
			labelTitle.Padding = new Padding(0, 14, 10, 0);
			labelTitle.Size = new Size(644, 60);
			labelTitle.TabIndex = 0;
			labelTitle.Text = "All Files";
			flowLayoutPanel1.Dock = DockStyle.Top;
			flowLayoutPanel1.Location = new Point(30, 108);
			flowLayoutPanel1.Margin = new Padding(2);
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			flowLayoutPanel1.Padding = new Padding(0, 14, 0, 0);
			flowLayoutPanel1.Size = new Size(1399, 60);
			flowLayoutPanel1.TabIndex = 19;
			panel1.BackColor = Color.FromArgb(32, 42, 69);
			panel1.Controls.Add(btnList);
			panel1.Controls.Add(buttonGrid);
			panel1.Controls.Add(btnRefresh);
			panel1.Controls.Add(ButtonUploadFolder);
			panel1.Controls.Add(labelTitle);
			panel1.Controls.Add(ButtonUpload);
			panel1.Dock = DockStyle.Top;
			panel1.Location = new Point(30, 30);
			panel1.Margin = new Padding(2);
			panel1.Name = "panel1";
			panel1.Size = new Size(1399, 78);
			panel1.TabIndex = 18;
			ButtonUploadFolder.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			ButtonUploadFolder.BackColor = Color.Transparent;
			ButtonUploadFolder.BackgroundImageLayout = ImageLayout.Zoom;
			ButtonUploadFolder.Cursor = Cursors.Default;
			ButtonUploadFolder.FlatAppearance.BorderColor = Color.FromArgb(199, 152, 54);
			ButtonUploadFolder.FlatStyle = FlatStyle.Flat;
			ButtonUploadFolder.Font = new Font("Segoe UI", 11f);
			ButtonUploadFolder.ForeColor = Color.FromArgb(199, 152, 54);
			ButtonUploadFolder.ImageAlign = ContentAlignment.MiddleLeft;
			ButtonUploadFolder.ImageKey = "upload.png";
			ButtonUploadFolder.ImageList = imageListButtons;
			ButtonUploadFolder.Location = new Point(1148, 14);
			ButtonUploadFolder.Margin = new Padding(2);
			ButtonUploadFolder.Name = "ButtonUploadFolder";
			ButtonUploadFolder.Padding = new Padding(24, 0, 0, 0);
			ButtonUploadFolder.Size = new Size(232, 50);
			ButtonUploadFolder.TabIndex = 4;
			ButtonUploadFolder.Text = "     Upload Folder";
			ButtonUploadFolder.UseVisualStyleBackColor = false;
			ButtonUploadFolder.Click += new EventHandler(ButtonUploadFolder_Click);
			imageListButtons.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("imageListButtons.ImageStream");
			imageListButtons.TransparentColor = Color.Transparent;
			imageListButtons.Images.SetKeyName(0, "upload.png");
			ButtonUpload.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			ButtonUpload.BackColor = Color.Transparent;
			ButtonUpload.BackgroundImageLayout = ImageLayout.None;
			ButtonUpload.Cursor = Cursors.Default;
			ButtonUpload.FlatAppearance.BorderColor = Color.FromArgb(199, 152, 54);
			ButtonUpload.FlatStyle = FlatStyle.Flat;
			ButtonUpload.Font = new Font("Segoe UI", 11f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonUpload.ForeColor = Color.FromArgb(199, 152, 54);
			ButtonUpload.ImageAlign = ContentAlignment.MiddleLeft;
			ButtonUpload.ImageIndex = 0;
			ButtonUpload.ImageList = imageListButtons;
			ButtonUpload.Location = new Point(912, 14);
			ButtonUpload.Margin = new Padding(2);
			ButtonUpload.Name = "ButtonUpload";
			ButtonUpload.Padding = new Padding(20, 0, 0, 0);
			ButtonUpload.Size = new Size(211, 50);
			ButtonUpload.TabIndex = 3;
			ButtonUpload.Text = "    Upload File";
			ButtonUpload.UseVisualStyleBackColor = false;
			ButtonUpload.Click += new EventHandler(ButtonUpload_Click);
			openFileDialog1.FileName = "openFileDialog1";
			openFileDialog1.Multiselect = true;
			openFileDialog1.RestoreDirectory = true;
			treeView1.AllowDrop = true;
			treeView1.BackColor = Color.FromArgb(32, 42, 69);
			treeView1.BorderStyle = BorderStyle.None;
			treeView1.ContextMenuStrip = contextMenuFolderStrip;
			treeView1.Dock = DockStyle.Fill;
			treeView1.Font = new Font("Microsoft Sans Serif", 12f);
			treeView1.ForeColor = Color.White;
			treeView1.HideSelection = false;
			treeView1.ImageIndex = 0;
			treeView1.ImageList = imageList1;
			treeView1.Location = new Point(20, 20);
			treeView1.Margin = new Padding(2);
			treeView1.Name = "treeView1";
			treeNode.ImageKey = "home.png";
			treeNode.Name = "Node0";
			treeNode.SelectedImageIndex = 6;
			treeNode.Text = "My Files";
			treeNode2.Name = "Node0";
			treeNode2.Text = "Shared with me";
			treeView1.Nodes.AddRange(new TreeNode[]
			{
				treeNode,
				treeNode2
			});
			treeView1.SelectedImageIndex = 0;
			treeView1.Size = new Size(426, 711);
			treeView1.TabIndex = 22;
			treeView1.AfterLabelEdit += new NodeLabelEditEventHandler(treeView1_AfterLabelEdit);
			treeView1.BeforeExpand += new TreeViewCancelEventHandler(treeView1_BeforeExpand);
			treeView1.AfterExpand += new TreeViewEventHandler(treeView1_AfterExpand);
			treeView1.ItemDrag += new ItemDragEventHandler(treeView1_ItemDrag);
			treeView1.AfterSelect += new TreeViewEventHandler(treeView1_AfterSelect);
			treeView1.DragDrop += new DragEventHandler(treeView1_DragDrop);
			treeView1.DragEnter += new DragEventHandler(treeView1_DragEnter);
			treeView1.DragOver += new DragEventHandler(treeView1_DragOver);
			treeView1.DragLeave += new EventHandler(treeView1_DragLeave);
			treeView1.KeyDown += new KeyEventHandler(treeView1_KeyDown);
			contextMenuFolderStrip.Font = new Font("Segoe UI", 11f);
			contextMenuFolderStrip.ImageScalingSize = new Size(24, 24);
			contextMenuFolderStrip.Items.AddRange(new ToolStripItem[]
			{
				iconMenuItemNewFolder,
				MenuItemPaste,
				iconMenuItemFolderRename,
				MenuFolderDownload,
				MenuItemFolderShare,
				iconMenuItemFolderDelete,
				MenuItemFolderProperties
			});
			contextMenuFolderStrip.Name = "contextMenuFolderStrip";
			contextMenuFolderStrip.Size = new Size(199, 256);
			iconMenuItemNewFolder.Name = "iconMenuItemNewFolder";
			iconMenuItemNewFolder.Size = new Size(198, 36);
			iconMenuItemNewFolder.Text = "New Folder";
			iconMenuItemNewFolder.Click += new EventHandler(iconMenuItemNewFolder_Click);
			MenuItemPaste.Name = "MenuItemPaste";
			MenuItemPaste.Size = new Size(198, 36);
			MenuItemPaste.Text = "Paste";
			MenuItemPaste.Click += new EventHandler(MenuItemPaste_Click);
			iconMenuItemFolderRename.Name = "iconMenuItemFolderRename";
			iconMenuItemFolderRename.Size = new Size(198, 36);
			iconMenuItemFolderRename.Text = "Rename";
			iconMenuItemFolderRename.Visible = false;
			iconMenuItemFolderRename.Click += new EventHandler(iconMenuItemFolderRename_Click);
			MenuFolderDownload.Name = "MenuFolderDownload";
			MenuFolderDownload.Size = new Size(198, 36);
			MenuFolderDownload.Text = "Download";
			MenuFolderDownload.Visible = false;
			MenuFolderDownload.Click += new EventHandler(MenuFolderDownload_Click);
			MenuItemFolderShare.Name = "MenuItemFolderShare";
			MenuItemFolderShare.Size = new Size(198, 36);
			MenuItemFolderShare.Text = "Share";
			MenuItemFolderShare.Click += new EventHandler(MenuItemShare_Click);
			iconMenuItemFolderDelete.Name = "iconMenuItemFolderDelete";
			iconMenuItemFolderDelete.Size = new Size(198, 36);
			iconMenuItemFolderDelete.Text = "Delete";
			iconMenuItemFolderDelete.Click += new EventHandler(iconMenuItemFolderDelete_Click);
			MenuItemFolderProperties.Name = "MenuItemFolderProperties";
			MenuItemFolderProperties.Size = new Size(198, 36);
			MenuItemFolderProperties.Text = "Properties";
			MenuItemFolderProperties.Click += new EventHandler(MenuItemFolderProperties_Click);
			betterFolderBrowser1.Multiselect = false;
			betterFolderBrowser1.RootFolder = "C:\\Users\\Jane Doe\\Desktop";
			betterFolderBrowser1.Title = "Please select a folder...";
			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1.Location = new Point(30, 168);
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Panel1.BackColor = Color.FromArgb(32, 42, 69);
			splitContainer1.Panel1.Controls.Add(treeView1);
			splitContainer1.Panel1.Padding = new Padding(20);
			splitContainer1.Panel2.Controls.Add(listView1);
			splitContainer1.Size = new Size(1399, 751);
			splitContainer1.SplitterDistance = 466;
			splitContainer1.TabIndex = 23;
			AutoScaleDimensions = new SizeF(144f, 144f);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			BackColor = Color.FromArgb(22, 29, 49);
			ClientSize = new Size(1459, 949);
			Controls.Add(splitContainer1);
			Controls.Add(flowLayoutPanel1);
			Controls.Add(panel1);
			ForeColor = Color.White;
			Margin = new Padding(2);
			Name = "AllFiles";
			Padding = new Padding(30);
			Text = "All Files";
			Load += new EventHandler(AllFiles_Load);
			DragEnter += new DragEventHandler(AllFiles_DragEnter);
			contextMenuStripFile.ResumeLayout(false);
			panel1.ResumeLayout(false);
			contextMenuFolderStrip.ResumeLayout(false);
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel2.ResumeLayout(false);
			((ISupportInitialize)splitContainer1).EndInit();
			splitContainer1.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion
	}
}
