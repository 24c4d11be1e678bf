/*
 * Lets the user pick a folder and type a file name, then passes the joined path to OpenFile. It
 * builds a lazily expanded tree like the open dialog's, but the placeholder is the string
 * dummyNode, paths keep backslashes and names are split on '\', and only names ending in 'mp4' are
 * listed. Selecting a node fills the folder field, and for a file also the name field. The open
 * button expands a folder; for a file it reports the folder field plus '\' plus the name field and
 * leaves the dialog visible. Refresh re-reads files under folders that are already expanded.
 */
namespace GALLANIX.UI.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Noesis;
    using EventArgs = Noesis.EventArgs;

    public class SaveFileDialog : UserControl
    {
        /// <summary>
        /// The getter always returns a new array holding only 'mp4', and the setter discards its
        /// value, so assigning extensions has no effect.
        /// </summary>
        public string[] AllowedFileExtensions { get => new string[] {"mp4"}; set => _ = value; }
        public string SelectedImagePath { get; set; }
        /// <summary>
        /// Only stored until OnInitialized creates the header, then written through.
        /// </summary>
        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                if (_isPostInit)
                {
                    header.Text = value;
                }
            }
        }

        /// <summary>
        /// Receives the folder field + '\' + the name field when a file item is chosen.
        /// </summary>
        public Action<string> OpenFile;
        public Action Cancel;

        private string _headerText = "Select a file";
        private TreeView foldersItem;

        private Button openButton;
        private Button cancelButton;
        private TextBlock header;
        private TextBlock selectedFolderTextBlock;
        private TextBox fileNameInput;
        private bool _isPostInit;

        public SaveFileDialog()
        {
            Initialized += OnInitialized;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/FileDialog/SaveFileDialog.xaml");
        }

        public void OnInitialized(object sender, EventArgs args)
        {
            openButton = FindName("OpenButton") as Button;
            cancelButton = FindName("CancelButton") as Button;
            foldersItem = FindName("foldersItem") as TreeView;
            header = FindName("Header") as TextBlock;
            selectedFolderTextBlock = FindName("SelectedFolderTextBlock") as TextBlock;
            fileNameInput = FindName("FileNameInput") as TextBox;
            foldersItem.SelectedItemChanged += foldersItem_SelectedItemChanged;
            
            openButton.Click += openButton_Click;
            cancelButton.Click += cancelButton_Click;
            header.Text = HeaderText;

            var userFolder = getUserDirectory();
            var itemUser = new TreeViewItem();
            itemUser.Header = new FileDescription {
                Path = userFolder,
                IsDirectory = true,
                Name = userFolder.Substring(userFolder.LastIndexOf(@"\") + 1)
            };
            itemUser.Tag = userFolder;
            itemUser.Items.Add(dummyNode);
            itemUser.Expanded += folder_Expanded;
            foldersItem.Items.Add(itemUser);
            
            _isPostInit = true;
        }

        /// <summary>
        /// There is no translation step here; each root item is refreshed recursively.
        /// </summary>
        public void Refresh()
        {
            for (int i = 0; i < foldersItem.Items.Count; i++)
            {
                var item = foldersItem.Items[i] as TreeViewItem;

                if (item != null)
                {
                    refrehRecursively(item);
                }
            }
        }

        private void refrehRecursively(TreeViewItem item)
        {
            var header = item.Header as FileDescription;

            if (header == null)
            {
                throw new InvalidCastException();
            }

            // A folder holding only the placeholder string has not been expanded and is returned
            // before any disk access.
            if (item.Items.Count == 1 && dummyNode.Equals(item.Items[0] as string))
            {
                return;
            }

            var itemsToKeep = new List<object>();

            try
            {
                for (int i = 0; i < item.Items.Count; i++)
                {
                    var object_ = item.Items[i];
                    var fileItem = object_ as TreeViewItem;

                    if (fileItem == null) // Adding dummy node - for folder expanding purposes
                    {
                        itemsToKeep.Add(object_);
                        // Non-item children are kept in place, and the scan moves on to the rest.
                        continue;
                    }

                    var fileDescription = fileItem.Header as FileDescription;

                    // Only subfolders that still exist survive. File items are dropped and re-read
                    // from disk below, and no new subfolders are added.
                    if (fileDescription == null || ! fileDescription.IsDirectory || ! Directory.Exists(fileDescription.Path))
                    {
                        continue;
                    }

                    itemsToKeep.Add(fileItem);
                    refrehRecursively(fileItem);
                }
                
                var newItems = getFileItemsFromDirectoryPath(header.Path);
                itemsToKeep.AddRange(newItems.Select(x => x));
                
                item.Items.Clear();
                foreach (var itemToKeep in itemsToKeep)
                {
                    item.Items.Add(itemToKeep);
                }
            }
            catch(Exception)
            {
            }
        }

        //Loads directories and files in the passed item
        private void expandFolder(TreeViewItem item)
        {
            if (item.Items.Count == 0)
            {
                return;
            }

            // Only a string first child can be the placeholder; an expanded folder starts with a
            // TreeViewItem and stops here.
            var itemHeader = item.Items[0] as string;

            if (itemHeader == null)
            {
                return;
            }

            //If it is not expanded (only contains the dummyNode string)
            if (item.Items.Count == 1 && dummyNode.Equals(itemHeader))
            {
                // Removed before reading, so a failed read leaves the folder empty, and a later
                // expansion returns at the Count check.
                item.Items.Clear();
                try
                {
                    //Get the path of the passed item
                    var path = item.Tag as string;

                    //Add Directories
                    var subdirectories = Directory.GetDirectories(path);
                    foreach (var subdirectory in subdirectories)
                    {
                        // Every subdirectory is listed, including names that start with '.'. Paths
                        // stay in the form Directory.GetDirectories returns.
                        var subitem = new TreeViewItem();
                        subitem.Header = new FileDescription {
                            Path = subdirectory,
                            IsDirectory = true,
                            Name = subdirectory.Substring(subdirectory.LastIndexOf(@"\") + 1)
                        };
                        subitem.Tag = subdirectory;
                        subitem.Items.Add(dummyNode);
                        subitem.Expanded += folder_Expanded;
                        item.Items.Add(subitem);
                    }

                    //Add Files
                    var allFilesInDirectory = Directory.GetFiles(path).Where(x => isFileAllowed(x)).ToArray();
                    foreach (var file in allFilesInDirectory)
                    {
                        var subitem = new TreeViewItem();
                        subitem.Header = new FileDescription {
                            Path = file,
                            IsDirectory = false,
                            Name = file.Substring(file.LastIndexOf(@"\") + 1)
                        };
                        subitem.Tag = file;
                        subitem.Expanded += folder_Expanded;
                        item.Items.Add(subitem);
                    }
                }
                catch(Exception)
                {
                }
            }
        }

        //Eventhandler for folder expanding
        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            expandFolder(item);
        }

        //Eventhandler for openButton being clicked.
        private void openButton_Click(object sender, RoutedEventArgs args)
        {
            TreeViewItem selectedItem = foldersItem.SelectedItem as TreeViewItem;
            if (selectedItem == null)
            {
                return;
            }
            var header = selectedItem.Header as FileDescription;

            // A folder is expanded, not returned. For a file, the folder field joined with the
            // name field (which the user may have changed) goes to OpenFile, and the dialog stays
            // visible.
            if (header.IsDirectory)
            {
                expandFolder(selectedItem);
                selectedItem.IsExpanded = true;
                return;
            }

            if (OpenFile != null)
            {
                OpenFile(selectedFolderTextBlock.Text + @"\" + fileNameInput.Text);
            }
        }
        
        private void cancelButton_Click(object sender, RoutedEventArgs args)
        {
            if (Cancel != null)
            {
                Cancel();
            }
        }

        private string getUserDirectory()
        {
            var pathParts = UnityEngine.Application.persistentDataPath.Split('/', StringSplitOptions.None);
            var directory = pathParts[0]  + @"\" + pathParts[1] + @"\" + pathParts[2];
            return directory;
        }

        private List<TreeViewItem> getFileItemsFromDirectoryPath(string directoryPath)
        {
            var allFiles = getAllowedFilesInDirectory(directoryPath);
            var fileItems = new List<TreeViewItem>();
            
            foreach (var file in allFiles)
            {
                var item = new TreeViewItem {
                    Header = new FileDescription {
                        Path = file,
                        IsDirectory = false,
                         Name = file.Substring(file.LastIndexOf(@"\") + 1)
                    },
                    Tag = file
                };
                
                item.Expanded += folder_Expanded;
                fileItems.Add(item);   
            }

            return fileItems;
        }

        private string[] getAllowedFilesInDirectory(string path)
        {
            return Directory.GetFiles(path).Where(x => isFileAllowed(x)).ToArray();
        }

        private bool isFileAllowed(string filePath)
        {
            foreach (var extension in AllowedFileExtensions)
            {
                // A case-sensitive suffix test with no dot: 'clip.mp4' passes, 'clip.MP4' does
                // not, and 'xmp4' also passes.
                if (filePath.EndsWith(extension))
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// A string child equal to this value marks a folder as not yet expanded; the comparison is
        /// by value.
        /// </summary>
        private static string dummyNode = "dummy_node";
        
        /// <summary>
        /// A folder selection updates only the folder field and leaves the typed name alone. A file
        /// selection uses FileInfo to split its path into folder and name.
        /// </summary>
        private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> args)
        {
            var treeItem = args.NewValue as TreeViewItem;
            if (treeItem == null)
            {
                return;
            }

            var selectedItem = treeItem.Header as FileDescription;
            if (selectedItem.IsDirectory)
            {
                selectedFolderTextBlock.Text = selectedItem.Path;
                return;
            }
            
            var fileInfoObj = new FileInfo(selectedItem.Path);
            selectedFolderTextBlock.Text = fileInfoObj.DirectoryName;
            fileNameInput.Text = fileInfoObj.Name;
        }
        
        /// <summary>
        /// Inside SaveFileDialog the name FileDescription resolves to this nested type rather than
        /// the namespace-level one, so every header built here is of this type.
        /// </summary>
        public class FileDescription
        {
            public bool IsDirectory { get; set; }
            public string Path { get; set; }
            public string Name { get; set; }
        }
    }
}
