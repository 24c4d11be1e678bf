/*
 * Presents a lazily expanded folder tree rooted at a user directory taken from Unity's
 * persistentDataPath, and reports the chosen file through OpenFile. Each folder node starts with
 * the shared dummyNode as its only child. Expanding the node replaces that placeholder with
 * subfolder nodes and allowed-file nodes read from disk. Selecting any node enables the open
 * button, which expands a folder, or, for a file, calls OpenFile with its path and collapses the
 * control. Refresh reapplies translations when a Localizator is set and re-reads files under
 * folders that are already expanded; paths are kept with forward slashes.
 */
namespace GALLANIX.UI.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using GALLANIX.Localization;
    using Noesis;
    using EventArgs = Noesis.EventArgs;

    public class OpenFileDialog : UserControl
    {
        /// <summary>
        /// Extensions without the leading dot, matched case-insensitively by isFileAllowed. Must be
        /// non-null before any folder is read.
        /// </summary>
        public string[] AllowedFileExtensions { get; set; }
        public string SelectedImagePath { get; set; }
        
        /// <summary>
        /// Before OnInitialized the header TextBlock does not exist, so the value is only stored
        /// and OnInitialized writes it; after that, writes go straight through.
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
        /// Receives the selected file's forward-slash path. If null, opening a file only collapses
        /// the dialog.
        /// </summary>
        public Action<string> OpenFile;
        /// <summary>
        /// Called by the cancel button; the dialog does not change its own visibility on cancel.
        /// </summary>
        public Action Cancel;

        private string _headerText = "Select a file";
        private TreeView foldersItem;

        private Button openButton;
        private Button cancelButton;
        private TextBlock header;
        private bool _isPostInit;

        public Localizator Localizator { get; set; }

        public OpenFileDialog()
        {
            Initialized += OnInitialized;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/FileDialog/OpenFileDialog.xaml");
        }

        public void OnInitialized(object sender, EventArgs args)
        {
            openButton = FindName("OpenButton") as Button;
            cancelButton = FindName("CancelButton") as Button;
            foldersItem = FindName("foldersItem") as TreeView;
            header = FindName("Header") as TextBlock;
            openButton.Click += openButton_Click;
            cancelButton.Click += cancelButton_Click;
            header.Text = HeaderText;

            // Example: a persistentDataPath of 'C:/Users/u/AppData/LocalLow/x/y' gives the root
            // 'C:/Users/u', named 'u'.
            var userFolder = getUserDirectory();
            var itemUser = new TreeViewItem();
            itemUser.Header = new FileDescription {
                Path = userFolder,
                IsDirectory = true,
                Name = userFolder.Substring(userFolder.LastIndexOf("/") + 1)
            };
            itemUser.Tag = userFolder;
            // The placeholder child makes the root show as expandable before anything is read from
            // disk.
            itemUser.Items.Add(dummyNode);
            itemUser.Expanded += folder_Expanded;
            foldersItem.Items.Add(itemUser);
            
            // From here on, HeaderText writes go straight to the TextBlock.
            _isPostInit = true;
            openButton.IsEnabled = false;

            // Open is enabled exactly while some node, file or folder, is selected;
            // openButton_Click relies on this for a non-null selection.
            foldersItem.SelectedItemChanged += (o, e) =>
            {
                if (e.NewValue == null)
                {
                    openButton.IsEnabled = false;
                    return;
                }
                
                openButton.IsEnabled = true;
            };
        }

        /// <summary>
        /// The translated header replaces any HeaderText value. Only root items are passed on here,
        /// and refrehRecursively descends from them.
        /// </summary>
        public void Refresh()
        {
            if (Localizator != null)
            {
                header.Text = Localizator.GetTranslationByKey("Select_File_Text_CV_UI_UserControls_OpenFileDialog");
                openButton.Content = Localizator.GetTranslationByKey("Open_Text_CV_UI_UserControls_OpenFileDialog");
                cancelButton.Content = Localizator.GetTranslationByKey("Cancel_Text_CV_UI_UserControls_OpenFileDialog");
            }
            
            for (int i = 0; i < foldersItem.Items.Count; i++)
            {
                var item = foldersItem.Items[i] as TreeViewItem;

                if (item != null)
                {
                    refrehRecursively(item);
                }
            }
        }

        /// <summary>
        /// One instance shared by all dialogs. expandFolder recognises it by reference, so only
        /// this object marks an unexpanded folder.
        /// </summary>
        private static FileDescription dummyNode = new FileDescription();
        
        /// <summary>
        /// A node still holding its placeholder is left as is; otherwise keeps still-existing subfolders
        /// (refreshed recursively), drops file items and re-reads the directory's allowed files. Any IO error leaves the node
        /// unchanged, because Clear runs only after a successful read.
        /// </summary>
        private void refrehRecursively(TreeViewItem item)
        {
            // Every node built in this class has a FileDescription header. This throw sits outside
            // the try, so for any other node it propagates to Refresh's caller.
            var header = item.Header as FileDescription;

            if (header == null)
            {
                throw new InvalidCastException();
            }

            var itemsToKeep = new List<object>();

            try
            {
                for (int i = 0; i < item.Items.Count; i++)
                {
                    var object_ = item.Items[i];
                    var fileItem = object_ as TreeViewItem;

                    if (fileItem == null) // Adding dummy file description - for folder expanding purposes
                    {
                        itemsToKeep.Add(object_);
                        return;
                    }
                    
                    var fileDescription = fileItem.Header as FileDescription;

                    // File items and folders that no longer exist are dropped. Files are re-added
                    // from disk below, so a deleted file disappears and a new one appears;
                    // subfolders are only kept, never newly added.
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
            // A file node, or a folder left empty, has no children and stops here.
            if (item.Items.Count == 0)
            {
                return;
            }

            // An expanded folder has a TreeViewItem as its first child, so the cast fails and
            // nothing is read again.
            var itemHeader = item.Items[0] as FileDescription;

            if (itemHeader == null)
            {
                return;
            }

            //If it is not expanded (only contains FileDescription object as Header with the name of dummyNode)
            if (item.Items.Count == 1 && dummyNode == itemHeader)
            {
                // The placeholder is removed before reading, so if the read throws, the node stays
                // empty and later expansions return at the Count check without retrying.
                item.Items.Clear();
                try
                {
                    //Get the path of the passed item
                    var path = item.Tag as string;

                    //Add Directories
                    var subdirectories = Directory.GetDirectories(path);
                    foreach (var subdirectory in subdirectories)
                    {
                        var currentSubdirectoryPath = normalizePath(subdirectory);
                        var subdirectoryName = currentSubdirectoryPath.Substring(currentSubdirectoryPath.LastIndexOf("/") + 1);
                        if (! subdirectoryName.StartsWith("."))
                        {
                            var subitem = new TreeViewItem();
                            subitem.Header = new FileDescription {
                                Path = currentSubdirectoryPath,
                                IsDirectory = true,
                                Name = subdirectoryName
                            };
                            subitem.Tag = currentSubdirectoryPath;
                            subitem.Items.Add(dummyNode);
                            subitem.Expanded += folder_Expanded;
                            item.Items.Add(subitem);
                        }
                    }

                    //Add Files
                    var allFilesInDirectory = Directory.GetFiles(path).Where(x => isFileAllowed(x)).ToArray();
                    // Allowed files are added after all subfolders, so folders come first in the
                    // node.
                    foreach (var file in allFilesInDirectory)
                    {
                        var currnetFilePath = normalizePath(file);
                        var subitem = new TreeViewItem();
                        subitem.Header = new FileDescription {
                            Path = currnetFilePath,
                            IsDirectory = false,
                            Name = System.IO.Path.GetFileName(currnetFilePath)
                        };
                        subitem.Tag = currnetFilePath;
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
            var header = selectedItem.Header as FileDescription;

            // A folder is expanded instead of opened; because the placeholder is already gone, any
            // further expandFolder call from the Expanded event returns without reading.
            if (header.IsDirectory)
            {
                expandFolder(selectedItem);
                selectedItem.IsExpanded = true;
                return;
            }

            if (OpenFile != null)
            {
                OpenFile(header.Path);
            }

            // Only the file case collapses the dialog, after OpenFile has run.
            base.Visibility = Noesis.Visibility.Collapsed;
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
            // Example: '/home/u/.config/x' splits into '', 'home', 'u', … and yields '/home/u'.
            var pathParts = UnityEngine.Application.persistentDataPath.Split('/');
            return pathParts[0]  + "/" + pathParts[1] + "/" + pathParts[2];
        }

        /// <summary>
        /// Builds the file children for refresh, matching those made by expandFolder, with names
        /// taken after the last '/'.
        /// </summary>
        private List<TreeViewItem> getFileItemsFromDirectoryPath(string directoryPath)
        {
            var allFiles = getAllowedFilesInDirectory(directoryPath);
            var fileItems = new List<TreeViewItem>();
            
            foreach (var file in allFiles)
            {
                var normalizedPath = normalizePath(file);
                var item = new TreeViewItem {
                    Header = new FileDescription {
                        Path = normalizedPath,
                        IsDirectory = false,
                        Name = normalizedPath.Substring(normalizedPath.LastIndexOf("/") + 1)
                    },
                    Tag = normalizedPath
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
                // Example: with extension 'PNG', 'a/Photo.png' ends with '.png' after lowercasing
                // and is allowed, while 'a/png' is not, because the dot is required.
                if (filePath.ToLower().EndsWith("." + extension.ToLower()))
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Turns backslashes into '/', so name extraction by the last '/' works on Windows-style
        /// paths.
        /// </summary>
        private string normalizePath(string path)
        {
            return path.Replace('\\', '/');
        }
    }
}
