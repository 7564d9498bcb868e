/*
 * Models one named, editable group of search targets, in which every Target from a shared
 * TargetCollection is wrapped in a CustomTarget that carries an IsSelected flag. The XML
 * constructor rebuilds those flags by indexing the group element's children by id and checking
 * each child's package elements against the target's GroupIDs. CreateXml writes back only the
 * selected items, so unselected targets leave no trace in the XML. A second constructor starts
 * from a name with nothing selected, and a copy constructor clones every item. Name and Items
 * raise property change notifications through BaseViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search.CustomizeSearchTarget
{
    public class CustomTargetGroup : BaseViewModel
    {
        private string name;


        private CustomTargetCollection items;

        /// <summary>
        /// When bookCollection is null, Items stays null. When groupElement is null, Name stays
        /// null and createSelectedIDs returns an empty map, so every target starts unselected.
        /// </summary>
        public CustomTargetGroup(XElement groupElement, TargetCollection bookCollection)
        {
            if(groupElement != null)
            {
                this.Name = (string)groupElement.Attribute(XmlAttributeName.Name);
            }

            if (bookCollection != null)
            {
                var selectedIDs = createSelectedIDs(groupElement);

                this.Items = new CustomTargetCollection(
                    bookCollection.Select<Target, CustomTarget>(
                        (Target book) => new CustomTarget(
                            isSelected: this.isSelected(selectedIDs, book),
                            target: book)));
            }
        }

        public CustomTargetGroup(string name, TargetCollection bookCollection)
        {
            this.Name = name;

            if (bookCollection != null)
            {
                this.Items = new CustomTargetCollection(
                    bookCollection.Select<Target, CustomTarget>(
                        (Target book) => new CustomTarget(
                            isSelected: false,
                            target: book)));
            }
        }

        public CustomTargetGroup(CustomTargetGroup targetGroup)
        {
            if (targetGroup == null)
            {
                return;
            }

            this.Name = targetGroup.Name;
            // Each item goes through the CustomTarget copy constructor, so the copy holds new
            // CustomTarget objects in a new collection. A null argument leaves both Name and Items
            // null.
            this.Items = new CustomTargetCollection(
                targetGroup.Items.Select(
                    (CustomTarget item) => new CustomTarget(item)));
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged(nameof(this.Name));
                }
            }
        }

        public CustomTargetCollection Items
        {
            get
            {
                return this.items;
            }
            set
            {
                if (this.items != value)
                {
                    this.items = value;
                    OnPropertyChanged(nameof(this.Items));
                }
            }
        }

        /// <summary>
        /// Name must not be null here, because XAttribute rejects a null value.
        /// </summary>
        public XElement CreateXml()
        {
            return new XElement(XmlElementName.Group,
                new XAttribute(XmlAttributeName.Name, this.Name),
                this.Items.Where(item => item.IsSelected).Select(item => item.CreateXml()));
        }

        /// <summary>
        /// Children with a missing or empty id are skipped. Children sharing one id are kept
        /// together in a single list, so a target matches if any one of them matches.
        /// </summary>
        private Dictionary<string, List<XElement>> createSelectedIDs(XElement groupElement)
        {
            var selectedIDs = new Dictionary<string, List<XElement>>();

            if (groupElement == null)
            {
                return selectedIDs;
            }

            foreach (var element in groupElement.Elements())
            {
                var id = (string)element.Attribute(XmlAttributeName.ID);

                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                if (selectedIDs.TryGetValue(id, out var elements))
                {
                    elements.Add(element);
                }
                else
                {
                    elements = new List<XElement>();
                    elements.Add(element);
                    selectedIDs.Add(id, elements);
                }
            }

            return selectedIDs;
        }

        private bool isSelected(Dictionary<string, List<XElement>> selectedIDs, Target target)
        {
            if (selectedIDs == null ||
                target == null ||
                target.ID == null)
            {
                return false;
            }

            if (!selectedIDs.TryGetValue(target.ID, out var elements))
            {
                return false;
            }

            return elements.Where(element => this.isSelected(element, target)).Any();
        }

        private bool isSelected(XElement element, Target target)
        {
            if (element == null ||
                target == null)
            {
                return false;
            }

            var packageElements = element.Elements(XmlElementName.Package);

            if (packageElements == null)
            {
                return false;
            }

            // A target is selected when some child carrying its ID has a package child whose id
            // appears in target.GroupIDs. For example, a child with id B1 holding a package with
            // id P1 selects target B1 only if its GroupIDs contains P1.
            return packageElements.Select(packageElement => new { packageElement, packageID = (string)packageElement.Attribute(XmlAttributeName.ID) })
                                  .Where(c => !string.IsNullOrEmpty(c.packageID) && target.GroupIDs.Contains(c.packageID))
                                  .Select(c => c.packageElement)
                                  .Any();
        }
    }
}
