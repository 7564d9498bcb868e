/*
 * Holds one relation record made of a name, a related type, an ID and a file name. It has a copy
 * constructor and value equality over those four fields.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class RelationInfo
    {
        public RelationInfo()
        {
        }
        /// <summary>
        /// A null source leaves every field null.
        /// </summary>
        public RelationInfo(RelationInfo info)
        {
            if (info == null)
            {
                return;
            }
            Name = info.Name;
            RelatedType = info.RelatedType;
            ID = info.ID;
            FileName = info.FileName;
        }
        public string Name { get; set; }
        public string RelatedType { get; set; }
        public string ID { get; set; }
        public string FileName { get; set; }

        public override bool Equals(object obj)
        {
            // Objects of a different runtime type, subclasses included, are never equal.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            RelationInfo info = (RelationInfo)obj;
            // string.Equals is ordinal and case-sensitive, and two nulls count as equal.
            return string.Equals(FileName, info.FileName) && string.Equals(Name, info.Name) && string.Equals(RelatedType, info.RelatedType) && string.Equals(ID, info.ID);
        }
        public override int GetHashCode()
        {
            return GlobalMethod.GetHashCode(new string[] { Name, RelatedType, ID, FileName });
        }
    }
}
