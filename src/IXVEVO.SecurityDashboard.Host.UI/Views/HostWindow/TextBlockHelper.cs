using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using IXVEVO.SecurityDashboard.Sdk.Services.Browser;
using Hyperlink = System.Windows.Documents.Hyperlink;
using Span = System.Windows.Documents.Span;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Attached properties that turn tagged text in a TextBlock into formatted inlines. Only the
    /// tags declared below are recognised, and an open tag must be closed by the same name with "/"
    /// after "&lt;".
    /// </summary>
    public static class TextBlockHelper
    {        
        private const string BoldToken      = "<b>";
        private const string ItalicToken    = "<i>";
        private const string UnderlineToken = "<u>";
        private const string LineBreakToken = "<br/>";
        private const string HyperlinkToken = "<a>";

        /// <summary>
        /// Get the Token Info from within the passed in string value.
        /// </summary>
        private static bool GetTokenInfo(string value, out string token, out int startIndex, out int endIndex)
        {
            token = null;
            endIndex = -1;

            // The first "<" and the first ">" are paired. Text such as "a > b <b>x</b>" therefore
            // finds no token and is kept as plain text.
            startIndex = value.IndexOf("<", StringComparison.Ordinal);
            var tempEnd = value.IndexOf(">", StringComparison.Ordinal);

            /* No token in text or token not complete */
            if (startIndex < 0 || tempEnd < 0 || tempEnd < startIndex)
            {
                return false;
            }

            token = value.Substring(startIndex, tempEnd - startIndex + 1);
            if (token.EndsWith("/>", StringComparison.Ordinal))
            {
                /* This is a single token (opening and closing in one). e.g. <br/> */
                endIndex = startIndex + token.Length;
                return true;
            }

            var endToken    = token.Insert(1, "/");
            // The first pass of the loop always matches the opening token itself, so the level
            // starts at 1. Example: "<b>x<b>y</b></b>" goes to levels 1, 2, 1, 0, and endIndex
            // becomes 16, just past the outer "</b>".
            var tokenLevel  = 0;
            var tempIndex   = 0;

            /* Find the depth of the opening. Using futureStartToken to avoid rematching the current opening token */
            do
            {
                var futureStartToken = value.IndexOf(token, tempIndex, StringComparison.Ordinal);
                var endIndexFound    = value.IndexOf(endToken, tempIndex, StringComparison.Ordinal);

                // When no closing tag is left, endIndexFound is -1 and this comparison fails.
                // Control then falls to the else-if, which returns false.
                if (futureStartToken >= 0 && futureStartToken < endIndexFound)
                {
                    tokenLevel++;
                    tempIndex = futureStartToken + token.Length;
                }
                else if (endIndexFound >= 0 && tokenLevel > 0)
                {
                    tokenLevel--;
                    tempIndex = endIndexFound + endToken.Length;
                }
                else
                {
                    // An unclosed tag fails the whole search, so the caller keeps the rest of the
                    // string as one plain-text section.
                    return false;
                }
            } while (tokenLevel > 0);

            endIndex = tempIndex;
            return true;
        }

        /// <summary>
        /// Takes a string and separates any formatting tokens into individual lines. 
        /// e.g. ["stuff ", "<b>", "inside bold tokens", "</b>", " more stuff"].
        /// </summary>
        private static string[] SplitIntoSections(string value)
        {
            List<string> list = new List<string>();
            // Each pass removes at least one character, because endIndex is always past
            // startIndex. This guarantees the loop ends. A null or empty input yields an empty
            // array.
            while (!string.IsNullOrEmpty(value))
            {
                if (GetTokenInfo(value, out string token, out int startIndex, out int endIndex))
                {
                    if (startIndex > 0)
                    {
                        list.Add(value.Substring(0, startIndex));
                    }

                    // Each token section holds the complete tag pair with everything nested inside
                    // it, not just the tag.
                    list.Add(value.Substring(startIndex, endIndex - startIndex));
                    value = value.Substring(endIndex, value.Length - endIndex);
                }
                else
                {
                    list.Add(value);
                    value = null;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Gets the string - with embedded high-lighting - from the passed in control.
        /// </summary>
        public static string GetFormattedText(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            return (string)obj.GetValue(FormattedTextProperty);
        }

        /// <summary>
        /// Sets the string - with embedded high-lighting - into the passed in control. 
        /// </summary>
        public static void SetFormattedText(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            obj.SetValue(FormattedTextProperty, value);
        }

        /// <summary>
        /// This function needs to return an Inline object. Inline objects can
        /// either be single elements (such as Run or LineBreak) - or they can be wrappers
        /// around multiple Run elements (such as Bold, Italic, Span, etc..).
        ///
        /// This function works in a top-down manner. If we only have one token, we try to
        /// match that token in the first case statement.  If no tokens exist, then we must have
        /// plain text, so we just return a Run instead.
        /// </summary>
        public static Inline FormatTraverse(string value)
        {
            var splitSections = SplitIntoSections(value);

            // A single section is either plain text or one whole tag block starting at index 0,
            // because the split cuts off any leading text.
            if (splitSections.Length.Equals(1))
            {
                var currentString = splitSections[0];
                 
                if (GetTokenInfo(currentString, out string token, out int startIndex, out int endIndex))
                {
                    // This strips the opening tag and a closing tag one character longer. Example:
                    // "<b>abc</b>" (length 10) gives Substring(3, 10 - 1 - 6) = "abc".
                    // Self-closing tags span exactly their token length, so they get null.
                    var nextString                                    = token != null && !token.Length.Equals(endIndex - startIndex) ? currentString.Substring(token.Length, currentString.Length - 1 - token.Length * 2) : null;

                    switch (token)
                    {
                        // An empty pair such as "<b></b>" recurses with "". That splits into no
                        // sections and yields an empty Span.
                        case BoldToken   : return new Bold(FormatTraverse(nextString));
                        case ItalicToken : return new Italic(FormatTraverse(nextString));
                        case UnderlineToken : return new Underline(FormatTraverse(nextString));
                        case LineBreakToken : return new LineBreak();
                        // Unrecognised tags, including "<a>", are shown literally with their
                        // markup.
                        default             : return new Run(currentString);
                    }
                }
                
                return new Run(currentString);
            }

            var span = new Span();
            foreach (string str in splitSections)
            {
                span.Inlines.Add(FormatTraverse(str));
            }

            return span;
        }

        /// <summary>
        /// This function gets invoked when the SetFormattedText(..) function is called.
        /// That means this function only gets invoked when setting the FormattedText property.
        /// </summary>
        private static void FormattedTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                // A null new value leaves the existing inlines in place.
                if (e.NewValue is string formattedText)
                {
                    textBlock.Inlines.Clear();
                    textBlock.Inlines.Add(FormatTraverse(formattedText));
                }
            }
        }

        public static string GetHyperlinkUri(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            return (string)obj.GetValue(HyperlinkUriProperty);
        }

        public static void SetHyperlinkUri(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            obj.SetValue(HyperlinkUriProperty, value);
        }
        
        public static string GetHyperlinkText(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            return (string)obj.GetValue(HyperlinkTextProperty);
        }

        public static void SetHyperlinkText(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            obj.SetValue(HyperlinkTextProperty, value);
        }
        
        private static void HyperlinkTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                if (e.NewValue is string formattedText)
                {
                    textBlock.Inlines.Clear();
                    // The inlines are built when this property or HyperlinkUri changes, with the
                    // HyperlinkUri of the same TextBlock at that moment.
                    textBlock.Inlines.Add(HyperlinkTraverse(textBlock, formattedText));
                }
            }
        }

        private static void HyperlinkUriChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Links built before the address was set, or with an older one, are rebuilt with it.
            if (sender is TextBlock textBlock && !string.IsNullOrEmpty(GetHyperlinkText(textBlock)))
            {
                textBlock.Inlines.Clear();
                textBlock.Inlines.Add(HyperlinkTraverse(textBlock, GetHyperlinkText(textBlock)));
            }
        }
        
        public static Inline HyperlinkTraverse(this TextBlock tb, string value)
        {
            var            splitSections     = SplitIntoSections(value);

            if (splitSections.Length.Equals(1))
            {
                var currentString = splitSections[0];

                if (GetTokenInfo(currentString, out string token, out int startIndex, out int endIndex))
                {
                    var nextString = token != null && !token.Length.Equals(endIndex - startIndex) ? currentString.Substring(token.Length, currentString.Length - 1 - token.Length * 2) : null;

                    // Only "<a>" is converted here. Bold and other tags are shown literally as
                    // text.
                    if (token == HyperlinkToken)
                    {
                        // Every link in the text uses the single HyperlinkUri of this TextBlock. A
                        // null URI leaves the link without an address until HyperlinkUri is set; a
                        // relative one makes the Uri constructor throw.
                        var hyperlink = new Hyperlink(HyperlinkTraverse(tb, nextString)) { NavigateUri = GetHyperlinkUri(tb) is string uri ? new System.Uri(uri) : null };
                        hyperlink.RequestNavigate += RequestNavigate;
                        return hyperlink;
                    }
                    
                    return new Run(currentString);
                }

                return new Run(currentString);
            }

            var span = new Span();
            foreach (string str in splitSections)
            {
                span.Inlines.Add(HyperlinkTraverse(tb, str));
            }

            return span;
        }

        private static void RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Links are opened through BrowserNavigate rather than by any navigation of the
            // hosting window.
            BrowserNavigate.NavigateTo(e.Uri);
        }
        
        /// <summary>
        /// With the default of "", the change callback does not run until a different value is set.
        /// Setting "" again does not rebuild the text.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty        = DependencyProperty.RegisterAttached("FormattedText", typeof(string), typeof(TextBlockHelper), new UIPropertyMetadata("", FormattedTextChanged));
        public static readonly DependencyProperty HyperlinkUriProperty         = DependencyProperty.RegisterAttached("HyperlinkUri", typeof(string), typeof(TextBlockHelper), new UIPropertyMetadata(null, HyperlinkUriChanged));
        public static readonly DependencyProperty HyperlinkTextProperty        = DependencyProperty.RegisterAttached("HyperlinkText", typeof(string), typeof(TextBlockHelper), new UIPropertyMetadata("", HyperlinkTextChanged));
    }
}
