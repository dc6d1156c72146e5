using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace QuareFen.AppCenter.Helpers
{
    /// <summary>
    /// Shows a resource string with inline markup in a TextBlock: &lt;Bold&gt;text&lt;/Bold&gt; becomes bold,
    /// &lt;Hyperlink NavigateUri="url"&gt;text&lt;/Hyperlink&gt; becomes a link opened in the browser, and
    /// line breaks are kept. Everything else is shown as plain text.
    /// </summary>
    public static class FormattedTextHelper
    {
        private static readonly Regex MarkupRegex = new Regex(
            "<Bold>(?<bold>.*?)</Bold>|<Hyperlink NavigateUri=\"(?<uri>[^\"]*)\">(?<link>.*?)</Hyperlink>",
            RegexOptions.Singleline);

        public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.RegisterAttached(
            "FormattedText",
            typeof(string),
            typeof(FormattedTextHelper),
            new PropertyMetadata(null, OnFormattedTextChanged));

        public static string GetFormattedText(DependencyObject element)
        {
            return (string)element.GetValue(FormattedTextProperty);
        }

        public static void SetFormattedText(DependencyObject element, string value)
        {
            element.SetValue(FormattedTextProperty, value);
        }

        /// <summary>
        /// Rebuilds the TextBlock's inlines from the markup every time the text changes.
        /// </summary>
        private static void OnFormattedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBlock textBlock)
            {
                return;
            }

            textBlock.Inlines.Clear();

            string text = e.NewValue as string;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            int position = 0;
            foreach (Match match in MarkupRegex.Matches(text))
            {
                AddText(textBlock.Inlines, text.Substring(position, match.Index - position));

                if (match.Groups["bold"].Success)
                {
                    var bold = new Bold();
                    AddText(bold.Inlines, match.Groups["bold"].Value);
                    textBlock.Inlines.Add(bold);
                }
                else
                {
                    var hyperlink = new Hyperlink();
                    AddText(hyperlink.Inlines, match.Groups["link"].Value);
                    if (Uri.TryCreate(match.Groups["uri"].Value, UriKind.Absolute, out var uri))
                    {
                        hyperlink.NavigateUri = uri;
                        hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
                    }

                    textBlock.Inlines.Add(hyperlink);
                }

                position = match.Index + match.Length;
            }

            AddText(textBlock.Inlines, text.Substring(position));
        }

        /// <summary>
        /// Adds plain text, turning each line break into a LineBreak.
        /// </summary>
        private static void AddText(InlineCollection inlines, string text)
        {
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    inlines.Add(new LineBreak());
                }

                if (lines[i].Length > 0)
                {
                    inlines.Add(new Run(lines[i]));
                }
            }
        }

        /// <summary>
        /// A TextBlock is not hosted in a navigation frame, so the link is opened by the shell's
        /// default browser.
        /// </summary>
        private static void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
