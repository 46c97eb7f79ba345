/*
 * Shows a view chosen per bound item: a change to either Item or ItemTemplateSelector calls
 * UpdateContent, which asks the selector for a template for the current Item, builds it, and sets
 * the resulting view as this view's Content.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;


namespace LantaVia.Views.CorePages.CourseDetails
{
    public class ConditionalContentView : ContentView
    {
        public static readonly BindableProperty ItemProperty =
            BindableProperty.Create("Item", typeof(object), typeof(ConditionalContentView), default(object), propertyChanged: OnItemChanged);

        public static readonly BindableProperty ItemTemplateSelectorProperty =
            BindableProperty.Create("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(ConditionalContentView), default(DataTemplateSelector), propertyChanged: OnTemplateSelectorChanged);

        public object Item
        {
            get => GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
            set => SetValue(ItemTemplateSelectorProperty, value);
        }

        /// <summary>
        /// Property-changed callbacks are static, so the instance is recovered from bindable before
        /// rebuilding.
        /// </summary>
        private static void OnItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ConditionalContentView view)
            {
                view.UpdateContent();
            }
        }

        private static void OnTemplateSelectorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ConditionalContentView view)
            {
                view.UpdateContent();
            }
        }

        private void UpdateContent()
        {
            // Content is cleared only when Item or the selector is null; if the selector returns
            // no template, or the template builds something that is not a View, the previous
            // Content stays in place.
            if (Item != null && ItemTemplateSelector != null)
            {
                var template = ItemTemplateSelector.SelectTemplate(Item, this);
                if (template != null)
                {
                    // A new view is built on each update, so earlier content is discarded rather
                    // than rebound to the new Item.
                    var content = template.CreateContent();
                    if (content is View view)
                    {
                        this.Content = view;
                    }
                }
            }
            else
            {
                this.Content = null;
            }
        }
    }


}
