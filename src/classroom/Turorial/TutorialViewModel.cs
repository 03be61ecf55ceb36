/*
 * Supplies the four tutorial pages as items indexed 0 to 3, the values TutorialTemplateSelector
 * switches on to pick each page's view.
 */
using System.Collections.ObjectModel;

namespace classroom.Turorial
{
    public class TutorialViewModel
    {
        public ObservableCollection<TutorialItem> Tutorials { get; }
        public TutorialViewModel()
        { 
            Tutorials = new ObservableCollection<TutorialItem>();
            Tutorials.Add(new TutorialItem(0));
            Tutorials.Add(new TutorialItem(1));
            Tutorials.Add(new TutorialItem(2));
            Tutorials.Add(new TutorialItem(3));

        }
        public class TutorialItem
        {
            /// <summary>
            /// Read-only after construction; a value outside 0–3 has no template case.
            /// </summary>
            public int index { get; }

            public TutorialItem(int index)
            {
                this.index = index;
            }
        }
    }


}
