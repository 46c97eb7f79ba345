/*
 * Builds a tab header as a white Label bound to a tab item's Enabled and Title values, with colors
 * taken from the application's resources. A CommonStates visual state group switches the
 * background and text colors between a Normal look and a PointerOver highlight. GetResource
 * performs every resource lookup by key.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Views.CorePages.CourseDetails;

public partial class CourseDetails
{
    private sealed class TabHeaderTemplate
    {
        /// <summary>
        /// Each call returns a new Label; the bindings resolve against whatever BindingContext the
        /// tab view assigns to it.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var label = new Label
            {
                Margin = new Thickness(1D, 0D),
                Padding = new Thickness(30D, 15D),
                BackgroundColor = Colors.White
            };

            // Binds IsEnabled to the tab's Enabled flag.
            label.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(TabModel.Enabled)));
            label.SetBinding(Label.TextProperty, new Binding(nameof(TabModel.Title)));
            label.SetValue(Label.TextColorProperty, GetResource("IndicatorBlue"));

            // Both states set the same two properties, so leaving PointerOver puts back the Normal
            // colors.
            var pointerOver = new VisualState { Name = "PointerOver" };
            pointerOver.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = GetResource("IndicatorBlue")
            });
            pointerOver.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = Colors.White
            });

            var normal = new VisualState { Name = "Normal" };
            normal.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = GetResource("SfTabViewInActiveNormalBackground")
            });
            normal.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = GetResource("SfTabViewInActiveTextColor")
            });

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(pointerOver);
            commonStates.States.Add(normal);

            // The states only take effect once the group is attached to this label.
            VisualStateManager.GetVisualStateGroups(label).Add(commonStates);
            return label;
        }

        /// <summary>
        /// Requires Application.Current to be set; a key absent from the dictionary makes the
        /// indexer throw.
        /// </summary>
        private static object GetResource(string key)
        {
            return Application.Current.Resources[key];
        }
    }
}
