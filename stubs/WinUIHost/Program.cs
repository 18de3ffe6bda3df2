// Stand-in for the WinUI host: starts the launcher as Windows does, prints the page as text and
// clicks the enabled button whose text is typed on standard input; an empty line prints again.
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using WinUIHost;

Page page = Host.Start();
Print(page);

for (string? line = Console.ReadLine(); line != null; line = Console.ReadLine())
{
    page.GetVisualTreeDescendants().OfType<Button>().FirstOrDefault(button => button.IsEnabled && button.Text == line)?.SendClicked();
    Print(page);
}

static void Print(IVisualTreeElement element)
{
    if (element is Button button)
    {
        Console.WriteLine($"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)"));
    }
    else if (element is Label label)
    {
        Console.WriteLine(label.Text);
    }
    else if (element is CollectionView collectionView)
    {
        foreach (object item in collectionView.ItemsSource ?? Array.Empty<object>())
        {
            View view = (View)collectionView.ItemTemplate.CreateContent();
            view.BindingContext = item;
            Print(view);
        }
    }

    foreach (IVisualTreeElement child in element.GetVisualChildren())
    {
        Print(child);
    }
}
