/*
 * Builds its whole layout in code in the constructor, then fills the labels once from the static
 * DishSelected. The caller must therefore set that field before creating the page, and later
 * changes to it do not refresh the page. Every section shows "-" when its list is null or empty.
 */
using com.albedex.fendaria.Entities;
using System.Collections.Generic;
using System.Linq;

namespace com.albedex.fendaria.Pages;

/// <summary>
/// The details of the dish tapped in a dishes list (DishSelected): its name, recipe, ingredients, allergens
/// and composition, as the full menu reply gives them.
/// </summary>
public class DishDetailsPage : ContentPage
{
    public static ServiceDetail DishSelected;

    Label lblTitle, lblRecipe, lblIngredients, lblAllergens, lblCompositionPerPortion, lblCompositionPer100Grams;
    Button btnClose;

    public DishDetailsPage()
    {
        Title = "Dettaglio piatto";
        BackgroundColor = Colors.White;

        lblTitle = new Label { FontAttributes = FontAttributes.Bold, FontSize = 20, TextColor = Color.FromArgb("#404040") };
        lblRecipe = new Label();
        lblIngredients = new Label();
        lblAllergens = new Label { TextColor = Color.FromArgb("#FF6437") };
        lblCompositionPerPortion = new Label();
        lblCompositionPer100Grams = new Label();
        btnClose = new Button { Text = "Chiudi", BackgroundColor = Color.FromArgb("#30784C"), TextColor = Colors.White, CornerRadius = 20 };
        // Closes by popping, so the page must have been pushed onto a navigation stack.
        btnClose.Clicked += (s, e) => Navigation.PopAsync();

        var stack = new VerticalStackLayout { Padding = new Thickness(20), Spacing = 10 };
        stack.Children.Add(lblTitle);
        AddSection(stack, "Ricetta", lblRecipe);
        AddSection(stack, "Ingredienti", lblIngredients);
        AddSection(stack, "Allergeni", lblAllergens);
        AddSection(stack, "Composizione per porzione", lblCompositionPerPortion);
        AddSection(stack, "Composizione per 100 grammi", lblCompositionPer100Grams);
        stack.Children.Add(btnClose);
        Content = new ScrollView { Content = stack };

        // With no dish, the page keeps its section headings and its labels stay empty.
        var dish = DishSelected;
        if (dish == null)
            return;

        lblTitle.Text = dish.piattoDesc;
        lblRecipe.Text = dish.Recipe;
        // An ingredient with a quantity gives, for example, "Flour (200 g)"; one without a
        // quantity shows just its name.
        lblIngredients.Text = Lines(dish.Ingredients?.Select(i => string.IsNullOrEmpty(i.Quantity) ? i.Name : $"{i.Name} ({i.Quantity})"));
        lblAllergens.Text = Lines(dish.Allergens?.Select(a => a.Name));
        // Each value becomes "name: value" on its own line.
        lblCompositionPerPortion.Text = Lines(dish.CompositionPerPortion?.Select(c => $"{c.Name}: {c.Value}"));
        lblCompositionPer100Grams.Text = Lines(dish.CompositionPer100Grams?.Select(c => $"{c.Name}: {c.Value}"));
    }

    /// <summary>
    /// Puts a bold green heading before the label; the order of the calls sets the order of the
    /// sections.
    /// </summary>
    static void AddSection(Layout stack, string title, Label content)
    {
        stack.Children.Add(new Label { Text = title, FontAttributes = FontAttributes.Bold, TextColor = Color.FromArgb("#30784C") });
        stack.Children.Add(content);
    }

    static string Lines(IEnumerable<string> items)
    {
        // Two allergens give two lines, while null or an empty list gives "-". Any() enumerates
        // the query once more, which runs the Select again.
        return items == null || !items.Any() ? "-" : string.Join("\n", items);
    }
}
