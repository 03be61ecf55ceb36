/*
 * Picks the view for each tutorial page by the item's index, mapping 0 through 3 to the guide,
 * guarantee, services and login views built once in the constructor; TutorialViewModel supplies
 * items with exactly those four indexes.
 */
using Xamarin.Forms;

namespace classroom.Turorial
{
    public class TutorialTemplateSelector: DataTemplateSelector
    {
        /// <summary>
        /// Public setters let a caller replace the constructor's defaults.
        /// </summary>
        public DataTemplate FirstTemplate { get; set; }
        public DataTemplate SecondTemplate { get; set; }
        public DataTemplate ThirdTemplate { get; set; }
        public DataTemplate FourthTemplate { get; set; }

        public TutorialTemplateSelector() : base()
        {
           
            this.FirstTemplate = new DataTemplate(typeof(TutorialGuideView));
            this.SecondTemplate = new DataTemplate(typeof(TutorialGuaranteeView));
            this.ThirdTemplate = new DataTemplate(typeof(TutorialServicesView));
            this.FourthTemplate = new DataTemplate(typeof(TutorialLoginView));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
            {
                return base.SelectTemplate(item, container);
            }
            // Direct cast: any non-null item that isn't a TutorialItem throws
            // InvalidCastException.
            TutorialViewModel.TutorialItem tutorialItem = (TutorialViewModel.TutorialItem)item;
            switch (tutorialItem.index)
            {
                case 0:
                    return this.FirstTemplate;
                case 1:
                    return this.SecondTemplate;
                case 2:
                    return this.ThirdTemplate;
                case 3:
                    return this.FourthTemplate;
            }
            // Indexes outside 0–3 fall through to the base class.
            return base.SelectTemplate(item, container);
        }
    }
}
