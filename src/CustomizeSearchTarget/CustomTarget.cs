/*
 * Wraps a Target so it can be shown in a selectable list. IsSelected and TargetItem raise
 * property-change notifications through the base view model. The other read-only properties
 * forward to the wrapped Target and return 0, false or null when no target is set. CreateXml
 * writes the wrapper as a book element holding its package IDs, and CustomTargetCollection is an
 * observable list of these wrappers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search.CustomizeSearchTarget
{
    public class CustomTarget:BaseViewModel
    {
        private bool isSelected;
        private Target targetItem;
        /// <summary>
        /// Leaves IsSelected false and TargetItem null, so every forwarding property returns its
        /// empty default.
        /// </summary>
        public CustomTarget()
        {
        }
        public CustomTarget(bool isSelected, Target target)
        {
            IsSelected = isSelected;
            TargetItem = target;
        }
        /// <summary>
        /// Copies the selection flag and shares the same Target reference rather than cloning it; a
        /// null source leaves the defaults of the parameterless constructor.
        /// </summary>
        public CustomTarget(CustomTarget customTarget)
        {
            if (customTarget == null)
            {
                return;
            }
            IsSelected = customTarget.IsSelected;
            TargetItem = customTarget.TargetItem;
        }
        public bool IsSelected  
        {
            get => isSelected;
            set
            {
                // Skipping an equal value means listeners get no notification when nothing
                // changed.
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        public Target TargetItem
        {
            get => targetItem;
            set
            {
                // Compares by reference, so assigning a different Target object with the same
                // contents still raises a notification.
                if (ReferenceEquals(targetItem, value))
                {
                    return;
                }
                targetItem = value;
                OnPropertyChanged(nameof(TargetItem));
            }
        }
        /// <summary>
        /// Each forwarding property checks TargetItem for null first, so a wrapper without a target
        /// can still be bound and displayed.
        /// </summary>
        public int No
        {
            get
            {
                if (TargetItem == null)
                {
                    return 0;
                }
                return TargetItem.No;
            }
        }
        public int GroupNo
        {
            get
            {
                if (TargetItem == null)
                {
                    return 0;
                }
                return TargetItem.GroupNo;
            }
        }
        public string ID
        {
            get
            {
                if (TargetItem == null)
                {
                    return null;
                }
                return TargetItem.ID;
            }
        }
        public string Name
        {
            get
            {
                if (TargetItem == null)
                {
                    return null;
                }
                return TargetItem.Name;
            }
        }
        public string Note
        {
            get
            {
                if (TargetItem == null)
                {
                    return null;
                }
                return TargetItem.Note;
            }
        }
        public string Directory
        {
            get
            {
                if (TargetItem == null)
                {
                    return null;
                }
                return TargetItem.Directory;
            }
        }
        public string ImageFilePath
        {
            get
            {
                if (TargetItem == null)
                {
                    return null;
                }
                return TargetItem.ImageFilePath;
            }
        }
        public System.Windows.Media.Imaging.BitmapImage ImageObject
        {
            get
            {
                if (TargetItem == null)
                {
                    return null;
                }
                return TargetItem.ImageObject;
            }
        }
        public ObservableCollection<string> GroupIDs
        {
            get
            {
                if (TargetItem == null)
                {
                    return null;
                }
                return TargetItem.GroupIDs;
            }
        }

        public bool IsPackage
        {
            get
            {
                if (TargetItem == null)
                {
                    return false;
                }
                return TargetItem.IsPackage;
            }
        }
        public string Key
        {
            get
            {
                if (TargetItem == null)
                {
                    return null;
                }
                return TargetItem.Key;

            }
        }
        public XElement CreateXml()
        {
            // ID must be non-null here, because XAttribute throws on a null value. A target with
            // ID "B1" and group IDs "P1", "" and "P2" yields a book element with id B1 holding two
            // package elements, P1 and P2.
            XElement element = new XElement("book", new XAttribute("id", ID));
            // A null group list gives a book element with no children.
            if (GroupIDs != null)
            {
                element.Add(GroupIDs.Where(groupID => !string.IsNullOrEmpty(groupID)).
                              Select(groupID => new XElement("package", new XAttribute("id", groupID))));
            }
            return element;
        }
    }
    /// <summary>
    /// Observable list of wrappers; the constructors only pass through to the base collection,
    /// which copies the given items.
    /// </summary>
    public class CustomTargetCollection : ObservableCollection<CustomTarget>
    {
        public CustomTargetCollection()
        {
        }
        public CustomTargetCollection(IEnumerable<CustomTarget> collection) : base(collection)
        {
        }
        public CustomTargetCollection(List<CustomTarget> collection) : base(collection)
        {
        }
    }
}
