/*
 * Chooses a display template per list item: a Temblor whose Id is null or empty gets AdTemplate,
 * and any other gets TemblorTemplate.
 */
using Sismologia.Forms.Models;

using Xamarin.Forms;

namespace Sismologia.Forms.Controls
{
    public class TemblorDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TemblorTemplate { get; set; }
        public DataTemplate AdTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The Id alone decides which template is used, so an entry with an empty Id is shown
            // with AdTemplate.
            if (string.IsNullOrEmpty((item as Temblor).Id))
            {
                return AdTemplate;
            }
            return TemblorTemplate;
        }
    }
}
