/*
 * Keeps an observable list of CustomTargetGroup objects that all wrap the same TargetCollection.
 * The list is loaded from the children of a groups element or copied group by group from another
 * collection. New groups are appended with a given or generated name, and CreateXml writes every
 * group under one customtargetgroups element.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.CustomizeSearchTarget
{
    public class CustomTargetGroupCollection : ObservableCollection<CustomTargetGroup>
    {
        private TargetCollection bookCollection;

        public CustomTargetGroupCollection(XElement groupCollectionElement, TargetCollection bookCollection)
        {
            this.bookCollection = bookCollection;
            if (groupCollectionElement != null)
            {
                // Each child element becomes a group, whatever its element name.
                foreach (var groupElement in groupCollectionElement.Elements())
                {
                    this.Add(new CustomTargetGroup(groupElement, this.bookCollection));
                }
            }
        }

        public CustomTargetGroupCollection(CustomTargetGroupCollection collection)
        {
            // Copying null leaves the list empty and bookCollection null, so groups added later
            // get null Items.
            if (collection == null)
            {
                return;
            }

            this.bookCollection = collection.bookCollection;

            foreach (var targetGroup in collection)
            {
                this.Add(new CustomTargetGroup(targetGroup));
            }
        }

        public void AddTail()
        {
            this.Add(new CustomTargetGroup(this.createTempGroupName(), this.bookCollection));
        }

        public void AddTail(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                this.AddTail();
                return;
            }

            this.Add(new CustomTargetGroup(name, this.bookCollection));
        }

        /// <summary>
        /// Tries グループ1, グループ2 and so on until a name is unused; with グループ1 and グループ3 present, it
        /// returns グループ2.
        /// </summary>
        private string createTempGroupName()
        {
            var i = 0;
            var name = "";

            do
            {
                i++;
                name = $"グループ{i}";
            }
            while (this.Select((targetGroup) => targetGroup.Name).Contains(name));

            return name;
        }

        public XElement CreateXml()
        {
            return new XElement(XmlElementName.CustomTargetGroups,
                this.Select((targetGroup) => targetGroup.CreateXml()));
        }
    }
}
