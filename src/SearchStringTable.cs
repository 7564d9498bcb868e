/*
 * Holds three display strings for the search screen as bindable properties: the search condition
 * text, which starts empty, and two labels that get fixed defaults in the constructor. Each setter
 * stores the value and calls OnPropertyChanged with the property's name only when the value
 * differs, so assigning the same string again raises nothing.
 */
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    public class SearchStringTable : BaseViewModel
    {
        private string searchType;
        private string selectProblemListName;
        private string selectProblemCountName;

        public SearchStringTable()
        {
            // Assigning through the properties rather than the fields means each starting value
            // passes the changed-value check against a null field, so the constructor calls
            // OnPropertyChanged once for each of the three properties.
            SearchType = string.Empty;
            SelectProblemListName = "選択問題一覧";
            SelectProblemCountName = "選択問題数";
        }

        /// <summary>
        /// 検索条件
        /// </summary>
        public string SearchType
        {
            get
            {
                return searchType;
            }
            set
            {
                if (searchType != value)
                {
                    searchType = value;
                    OnPropertyChanged("SearchType");
                }
            }
        }

        public string SelectProblemListName
        {
            get
            {
                return selectProblemListName;
            }
            set
            {
                if (selectProblemListName != value)
                {
                    selectProblemListName = value;
                    OnPropertyChanged("SelectProblemListName");
                }
            }
        }

        /// <summary>
        /// 選択問題数
        /// </summary>
        public string SelectProblemCountName
        {
            get
            {
                return selectProblemCountName;
            }
            set
            {
                if (selectProblemCountName != value)
                {
                    selectProblemCountName = value;
                    OnPropertyChanged("SelectProblemCountName");
                }
            }
        }
    }
}
