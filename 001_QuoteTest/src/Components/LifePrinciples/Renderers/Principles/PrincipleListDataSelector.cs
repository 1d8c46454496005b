/*
 * Picks the item template for the principle-list collection: wrapped principle lists get the list
 * template, and every other item gets the add-list template.
 */
using QuoteTest.Scripts.Models.Principles;
using Xamarin.Forms;

namespace QuoteTest.Components.LifePrinciples.Renderers.Principles
{
    public class PrincipleListDataSelector : DataTemplateSelector
    {
        public DataTemplate PrincipleListDataTemplate { get; set; }
        public DataTemplate AddListDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item also falls through to the add-list template.
            if (item is PrincipleListWrapper)
            {
                return PrincipleListDataTemplate;
            }
            return AddListDataTemplate;
        }
    }
}
