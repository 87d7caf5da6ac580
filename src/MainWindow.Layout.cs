/*
 * Builds the main window's whole visual tree in code. It sets up a borderless, resizable window,
 * then defines small local builders that configure an element passed in and return that same
 * element, so calls can nest into a tree. It then fills the window's named fields section by
 * section: header, profile popup, tabs, toolbar, landing, scanning, dashboard, footer and
 * overlays. It finishes by placing them in a five-row root grid inside a rounded border that
 * becomes the window's Content. Most views and overlays start Collapsed, and this code decides
 * nothing about which one shows later. Each field is handed to exactly one parent, because WPF
 * refuses to add an element that already has one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Shell;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow
    {
        /// <summary>
        /// Places the control fields into the window's tree; called once, right after
        /// InitializeComponent. Each field gets exactly one parent. Panels that code clears and
        /// refills are left empty with their headers outside them, and hover cards get no
        /// Background, BorderBrush, Effect or RenderTransform because AnimationHelper owns those.
        /// </summary>
        private void BuildLayout()
        {
            // Borderless and resizable; WindowChrome lets the client area cover the frame, which
            // the maximize handling (WmGetMinMaxInfo, MainWindow_StateChanged) compensates for.
            WindowStyle = WindowStyle.None;
            // With WindowStyle.None the window has no system frame. Resizing comes from the
            // 6-pixel ResizeBorderThickness that WindowChrome adds below.
            ResizeMode = ResizeMode.CanResize;
            // The opening size is 1240 by 740. MinWidth and MinHeight stop the user from shrinking
            // the window below 960 by 540.
            Width = 1240;
            Height = 740;
            MinWidth = 960;
            MinHeight = 540;
            // CaptionHeight 0 means WindowChrome treats no strip of the client area as a caption.
            // GlassFrameThickness 0 and UseAeroCaptionButtons false stop the system from drawing a
            // glass frame or its own buttons. The Flat buttons in the header take the place of the
            // system buttons.
            WindowChrome.SetWindowChrome(this, new WindowChrome { CaptionHeight = 0, ResizeBorderThickness = new Thickness(6), GlassFrameThickness = new Thickness(0), UseAeroCaptionButtons = false });
            // SetResourceReference is used rather than a fixed brush. When the theme resources are
            // swapped, the window background and text colour follow without this code running
            // again.
            Themed(this, BackgroundProperty, "ThemeCardBgBrush");
            Themed(this, ForegroundProperty, "ThemeTextPrimaryBrush");

            // Filled geometries for the icon Paths whose Fill code sets.
            const string ProfileIcon = "M7,7 A5,5 0 1 1 17,7 A5,5 0 1 1 7,7 Z M2,23 C2,17 6,14 12,14 C18,14 22,17 22,23 Z";
            // Both geometries are consts, which lets the static local function UnlockCard read
            // LockIcon. Static local functions cannot capture ordinary locals. ProfileIcon is
            // shared by the header avatar and the dropdown avatar.
            const string LockIcon = "M5,10 V7 A7,7 0 0 1 19,7 V10 H16.5 V7 A4.5,4.5 0 0 0 7.5,7 V10 Z M3,10 H21 V23 H3 Z";

            // ---- Small builders for the shapes that repeat ----
            static T Themed<T>(T e, DependencyProperty p, string key) where T : FrameworkElement { e.SetResourceReference(p, key); return e; }
            // The base text builder sets the text, size, wrapping and vertical centring, then
            // returns the same instance for nesting. When bold is false the weight is left as it
            // was rather than reset to normal. Defaults are empty text at size 13.
            static TextBlock T(TextBlock t, string text = "", double size = 13, bool bold = false)
            {
                t.Text = text; t.FontSize = size; t.TextWrapping = TextWrapping.Wrap; t.VerticalAlignment = VerticalAlignment.Center;
                if (bold) t.FontWeight = FontWeights.SemiBold;
                return t;
            }
            // Sets all four margins in one call and returns the element, so a margin can be
            // applied inline inside a larger Fill or V call.
            static E M<E>(E e, double l, double t, double r, double b) where E : FrameworkElement { e.Margin = new Thickness(l, t, r, b); return e; }
            // Creates a fresh TextBlock for captions that no field refers to. Later code cannot
            // reach these captions, so they never change after layout.
            static TextBlock New(string text, double size = 13, bool bold = false) => T(new TextBlock(), text, size, bold);
            // Binds the text to the secondary theme brush by resource reference. It therefore also
            // follows theme changes, and it replaces any Foreground set earlier.
            static TextBlock Muted(TextBlock t) => Themed(t, TextBlock.ForegroundProperty, "ThemeTextSecondaryBrush");
            static TextBlock Title(string text, double size = 15) => New(text, size, true);
            // Adds children in argument order, so the first argument is laid out first and drawn
            // underneath. Panel.Children.Add throws if a child already has a parent, which is why
            // each field may appear in only one call.
            static P Fill<P>(P panel, params UIElement[] kids) where P : Panel { foreach (var k in kids) panel.Children.Add(k); return panel; }
            // Vertical StackPanel. The children stretch horizontally by default, which is why
            // several buttons below are set back to Left alignment.
            static StackPanel V(params UIElement[] kids) => Fill(new StackPanel(), kids);
            static StackPanel H(params UIElement[] kids) => Fill(new StackPanel { Orientation = Orientation.Horizontal }, kids);
            // Every child goes into the single cell of the grid, so they overlap. Later children
            // draw on top of earlier ones, and visibility decides what shows through.
            static Grid Layer(Grid g, params UIElement[] kids) => Fill(g, kids);
            // One column per child, e.g. "Auto,*,Auto".
            static Grid Cols(string widths, params UIElement[] kids)
            {
                // A new Grid is built with one column per comma-separated token in widths.
                var g = new Grid();
                // The widths string must have no spaces around the tokens. For example, " *" does
                // not match the star case, and parsing the blank left after trimming throws.
                var parts = widths.Split(',');
                for (int i = 0; i < parts.Length; i++)
                {
                    // Maps each token to a GridLength. "Auto" gives Auto, "*" gives 1 star, and
                    // "2.4*" gives 2.4 star. A bare number such as "70" gives 70 pixels. Invariant
                    // culture keeps "2.4" parsing the same under any system locale, and any other
                    // token throws FormatException.
                    g.ColumnDefinitions.Add(new ColumnDefinition { Width = parts[i] == "Auto" ? GridLength.Auto : new GridLength(parts[i] == "*" ? 1 : double.Parse(parts[i].TrimEnd('*'), System.Globalization.CultureInfo.InvariantCulture), parts[i].EndsWith("*") ? GridUnitType.Star : GridUnitType.Pixel) });
                    // Child i goes into column i. Surplus columns stay empty, while surplus
                    // children are never added, so they appear nowhere. For example, Cols("*,50",
                    // bar, text) gives a stretching bar and a fixed 50-pixel text column.
                    if (i < kids.Length) { Grid.SetColumn(kids[i], i); g.Children.Add(kids[i]); }
                }
                return g;
            }
            // Column captions above a table whose rows code builds with the same star widths.
            static Grid HeaderRow(double[] widths, params string[] captions)
            {
                // The top margin of 8 and bottom margin of 4 separate the captions from the card
                // title above and the rows below.
                var g = new Grid { Margin = new Thickness(0, 8, 0, 4) };
                // Loops over widths, so captions must have at least as many entries as widths or
                // the index throws. Extra captions are ignored.
                for (int i = 0; i < widths.Length; i++)
                {
                    // Star widths make the columns share the width proportionally. For the history
                    // table {2.4, 1.6, 1.3, 1.8, 1.2}, the total is 8.3 and "Website" gets
                    // 2.4/8.3, about 29 percent.
                    g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widths[i], GridUnitType.Star) });
                    // Captions are muted, semi-bold and 11.5 points, so they read as headers
                    // rather than data.
                    var c = Muted(New(captions[i], 11.5, true));
                    Grid.SetColumn(c, i);
                    g.Children.Add(c);
                }
                return g;
            }
            // Hover card: only thickness, corners, padding, margin and child are set.
            static Border Card(Border b, params UIElement[] kids)
            {
                // Margin 6 around every card is what the -6 and 6 offsets elsewhere line up
                // against. Padding is 14 and corner radius is 12.
                b.BorderThickness = new Thickness(1); b.CornerRadius = new CornerRadius(12); b.Padding = new Thickness(14); b.Margin = new Thickness(6);
                // Replaces any existing Child with a new vertical stack of the given children, in
                // order.
                b.Child = V(kids);
                return b;
            }
            // Plain card in the theme's card colours.
            static Border Box(Border b, params UIElement[] kids) => Themed(Themed(Card(b, kids), Border.BackgroundProperty, "ThemeCardBgBrush"), Border.BorderBrushProperty, "ThemeCardBorderBrush");
            // Rounded text badge with a thin border. No Background or BorderBrush is set here, so
            // the badge has no colour until something else assigns one.
            static Border Pill(Border b, TextBlock t, string text = "")
            {
                b.Child = T(t, text, 11.5, true);
                b.BorderThickness = new Thickness(1); b.CornerRadius = new CornerRadius(10); b.Padding = new Thickness(8, 2, 8, 2);
                // Right and centre alignment suit a pill in a TitleRow's Auto column. Callers that
                // place a pill elsewhere, such as DialCard and Metric, override the horizontal
                // alignment.
                b.HorizontalAlignment = HorizontalAlignment.Right; b.VerticalAlignment = VerticalAlignment.Center;
                return b;
            }
            // Title in a star column and the given element in an Auto column on the right, with 8
            // below before the card content.
            static Grid TitleRow(string title, UIElement right) { var g = Cols("*,Auto", Title(title), right); g.Margin = new Thickness(0, 0, 0, 8); return g; }
            // Tag always gets overwritten, to null when no tag is passed. Buttons that carry data,
            // such as URLs on the suggestion chips and status words on the filter pills, pass it
            // here.
            static Button Btn(Button b, object content, object? tag = null)
            {
                b.Content = content; b.Tag = tag; b.Padding = new Thickness(12, 6, 12, 6); b.Margin = new Thickness(4); b.Cursor = Cursors.Hand;
                return b;
            }
            // Flat glyph button for the title bar.
            static Button Flat(Button b, object content, double width = 40)
            {
                // Calls Btn first, then overrides its padding and margin for a tight 36-pixel-high
                // title-bar button. ProfileAvatarBtn later raises its height to 40.
                Btn(b, content); b.Width = width; b.Height = 36; b.Padding = new Thickness(0); b.Margin = new Thickness(2, 0, 2, 0);
                // Transparent background and no border make the button a bare glyph while keeping
                // the whole rectangle clickable.
                b.Background = Brushes.Transparent; b.BorderThickness = new Thickness(0);
                return Themed(b, ForegroundProperty, "ThemeTextPrimaryBrush");
            }
            // Underlined, hand-cursor, muted text. This builder attaches no click handling; only
            // howScoreLink gets a handler in this method.
            static TextBlock Link(TextBlock t, string text)
            {
                T(t, text, 11.5); t.TextDecorations = TextDecorations.Underline; t.Cursor = Cursors.Hand; t.Margin = new Thickness(8, 4, 8, 0);
                return Muted(t);
            }
            // Geometry.Parse reads WPF path markup and throws on malformed data. Uniform stretch
            // scales the shape to its container while keeping its aspect ratio.
            static Path Icon(Path p, string data) { p.Data = Geometry.Parse(data); p.Stretch = Stretch.Uniform; return p; }
            // Makes a square Viewbox of the given size, so an icon of any coordinate range is
            // drawn at exactly that many pixels.
            static Viewbox Vb(Viewbox v, UIElement child, double size) { v.Child = child; v.Width = v.Height = size; return v; }
            // Thin 6-pixel bar with a small gap above, used under the vital and dimension cards.
            static ProgressBar Bar(ProgressBar p) { p.Height = 6; p.Margin = new Thickness(0, 6, 0, 0); return p; }
            // Dial: code draws the arc at radius r around fixed coordinates, (68,68) or (45,45), so
            // the box is twice that size and a track ring of the same radius sits underneath.
            static Grid Dial(Path arc, TextBlock score, double box, double r, double stroke, double fontSize)
            {
                // Stretch.None draws the arc at its own coordinates instead of scaling it to the
                // grid, which is why the box size must match the centre the arc is drawn around.
                arc.StrokeThickness = stroke; arc.StrokeStartLineCap = arc.StrokeEndLineCap = PenLineCap.Round; arc.Stretch = Stretch.None;
                // A WPF Ellipse draws its stroke inside its bounds, so a width of 2r+stroke puts
                // the stroke's centre line at radius r. With r=58 and stroke=10, the width is 126
                // and the centre line sits at (126-10)/2 = 58, centred at (68,68) in the 136 box.
                // The track uses a fixed translucent grey, not a theme brush.
                var track = new Ellipse { Width = 2 * r + stroke, Height = 2 * r + stroke, StrokeThickness = stroke, Stroke = new SolidColorBrush(Color.FromArgb(0x33, 0x80, 0x80, 0x80)) };
                // The score starts as "0" and is centred over the ring.
                T(score, "0", fontSize, true).HorizontalAlignment = HorizontalAlignment.Center;
                // Order matters: the track is drawn first, the arc over it, and the number on top.
                return Layer(new Grid { Width = box, Height = box, HorizontalAlignment = HorizontalAlignment.Center }, track, arc, score);
            }
            // Section header card: a 20-point title and a right-hand score pill, used by the
            // on-page, technical, security, mobile, advanced and performance sections.
            static Border SectionHead(Border card, string title, Border scoreBorder, TextBlock scoreBadge) => Card(card, Cols("*,Auto", Title(title, 20), Pill(scoreBorder, scoreBadge)));
            // Big value starting at "0" over a small muted label. The value TextBlock is a field,
            // so it can be updated later; the label cannot.
            static StackPanel Stat(TextBlock value, string label) => V(T(value, "0", 20, true), Muted(New(label, 11.5)));
            // Square 30-pixel glyph tile. Its corners are rounded, but no background is set here.
            static Border IconBox(Border b, string glyph)
            {
                b.Width = b.Height = 30; b.CornerRadius = new CornerRadius(8); b.Margin = new Thickness(0, 0, 8, 0);
                b.Child = new TextBlock { Text = glyph, FontSize = 14, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                return b;
            }
            // Dimension card: a row of icon, title and score pill, then grade, count and a
            // progress bar. The grade and count start empty.
            static Border DimCard(Border card, Border icon, string glyph, string title, Border badge, TextBlock score, TextBlock grade, TextBlock count, ProgressBar bar)
                => Card(card, Cols("Auto,*,Auto", IconBox(icon, glyph), Title(title, 13), Pill(badge, score)), T(grade, "", 12, true), Muted(T(count, "", 11.5)), Bar(bar));
            // Smaller dial: a 90 box with r=41 and stroke 8 gives a track 90 wide, centred at
            // (45,45).
            static Border DialCard(Border card, Path arc, TextBlock score, Border pill, TextBlock pillText)
            {
                // The return value of Card is ignored because it is the same card instance that is
                // configured and returned below.
                Card(card, Dial(arc, score, 90, 41, 8, 20), Pill(pill, pillText));
                // Moves the pill from Pill's default right alignment to the centre under the dial,
                // with 8 pixels of space above.
                pill.HorizontalAlignment = HorizontalAlignment.Center; pill.Margin = new Thickness(0, 8, 0, 0);
                return card;
            }
            // Shared unlock prompt content. It is called twice with two separate sets of fields,
            // because the same elements cannot sit in both places.
            static StackPanel UnlockCard(Border iconBorder, Path icon, TextBlock ttl, TextBlock sub, Button signIn, TextBlock privacy, TextBlock terms)
            {
                // A corner radius of half the 52 size turns the border into a circle. Padding of
                // 14 on each side leaves 24 pixels for the lock icon.
                iconBorder.Width = iconBorder.Height = 52; iconBorder.CornerRadius = new CornerRadius(26); iconBorder.BorderThickness = new Thickness(1); iconBorder.Padding = new Thickness(14);
                iconBorder.Child = Icon(icon, LockIcon);
                var links = H(Link(privacy, "Privacy Policy"), Link(terms, "Terms of Service"));
                var panel = V(iconBorder, T(ttl, "Sign in to unlock the full report", 18, true), T(sub, "Sign in with Google to see every check, keyword, performance, security and E-E-A-T detail, and to keep your audit history.", 13), Btn(signIn, "Sign in with Google"), links);
                // Centres every child and sets its top and bottom margins to 6, keeping each
                // child's left and right margins. This overrides the 4-pixel vertical margin Btn
                // gave the sign-in button.
                foreach (FrameworkElement e in panel.Children) { e.HorizontalAlignment = HorizontalAlignment.Center; e.Margin = new Thickness(e.Margin.Left, 6, e.Margin.Right, 6); }
                // Centring the TextBlocks alone does not centre wrapped lines inside them, so the
                // title and subtitle also get centred text alignment.
                ttl.TextAlignment = sub.TextAlignment = TextAlignment.Center;
                // Caps the panel at 440 so the long subtitle wraps into a narrow column instead of
                // spanning a wide overlay.
                panel.MaxWidth = 440;
                return panel;
            }

            // ---- Header: brand, theme toggle, avatar, window buttons ----
            headerProSuiteBorder.Child = T(headerProSuite, "PRO", 10.5, true);
            // Small rounded badge placed 8 pixels to the right of the app name.
            headerProSuiteBorder.BorderThickness = new Thickness(1); headerProSuiteBorder.CornerRadius = new CornerRadius(6); headerProSuiteBorder.Padding = new Thickness(6, 1, 6, 1); headerProSuiteBorder.Margin = new Thickness(8, 0, 0, 0);
            // The badge border uses a fixed colour rather than a theme brush, so it looks the same
            // in every theme.
            headerProSuiteBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(0x0E, 0xA5, 0xE9));
            // The app name starts empty; only its size and weight are fixed here.
            Fill(BrandPanel, T(HeaderAppNameText, "", 16, true), headerProSuiteBorder);
            // A Transparent background, unlike a null one, makes the whole panel hit-testable, so
            // clicks between the name and the badge also land on BrandPanel.
            BrandPanel.Orientation = Orientation.Horizontal; BrandPanel.Background = Brushes.Transparent; BrandPanel.Cursor = Cursors.Hand; BrandPanel.VerticalAlignment = VerticalAlignment.Center;
            Icon(ThemeSunIconPath, "M7,12 A5,5 0 1 1 17,12 A5,5 0 1 1 7,12 Z M11,0 H13 V4 H11 Z M11,20 H13 V24 H11 Z M0,11 H4 V13 H0 Z M20,11 H24 V13 H20 Z");
            Icon(ThemeMoonIconPath, "M12,2 A10,10 0 1 0 22,14 A8,8 0 1 1 12,2 Z");
            // Both theme icons sit in the same grid cell at 18 pixels and overlap. Nothing here
            // hides either one.
            Flat(ThemeToggleBtn, Layer(new Grid(), Vb(SunIconViewbox, ThemeSunIconPath, 18), Vb(MoonIconViewbox, ThemeMoonIconPath, 18)));
            // The avatar ellipse is 32 pixels and painted with the image brush field.
            UserAvatarEllipse.Width = UserAvatarEllipse.Height = 32;
            UserAvatarEllipse.Fill = UserAvatarImageBrush;
            T(UserAvatarText, "", 13, true).HorizontalAlignment = HorizontalAlignment.Center;
            // Vector icon, initials text and image ellipse are layered in that order, so the
            // ellipse draws over the other two whenever it is visible.
            Flat(ProfileAvatarBtn, Layer(new Grid(), Vb(UserAvatarVector, Icon(UserProfileIconPath, ProfileIcon), 22), UserAvatarText, UserAvatarEllipse)).Height = 40;
            // The maximize and close glyphs are kept as TextBlock fields so their text can be
            // changed. The minimize button gets a plain string.
            T(WindowMaximizeIcon, "▢", 14);
            T(WindowCloseIcon, "✕", 13);
            // Left-to-right order of the header's right side: theme toggle, profile avatar, then
            // minimize, maximize and close.
            var headerRight = H(ThemeToggleBtn, ProfileAvatarBtn, Flat(WindowMinimizeBtn, "—"), Flat(WindowMaximizeBtn, WindowMaximizeIcon), Flat(WindowCloseBtn, WindowCloseIcon));
            headerRight.VerticalAlignment = VerticalAlignment.Center;
            // An empty Border fills the star column and pushes the window buttons to the right
            // edge.
            AppHeaderBorder.Child = Cols("Auto,*,Auto", BrandPanel, new Border(), headerRight);
            // Only the top corners are rounded; the bottom edge gets a 1-pixel line in the card
            // border colour.
            AppHeaderBorder.Background = Brushes.Transparent; AppHeaderBorder.CornerRadius = new CornerRadius(6, 6, 0, 0); AppHeaderBorder.Padding = new Thickness(14, 6, 6, 6);
            AppHeaderBorder.BorderThickness = new Thickness(0, 0, 0, 1);
            Themed(AppHeaderBorder, Border.BorderBrushProperty, "ThemeCardBorderBrush");

            // ---- Profile dropdown (placement is set by code) ----
            DropdownAvatarEllipse.Width = DropdownAvatarEllipse.Height = 44;
            DropdownAvatarEllipse.Fill = DropdownAvatarImageBrush;
            T(DropdownAvatarText, "", 16, true).HorizontalAlignment = HorizontalAlignment.Center;
            var dropdownAvatar = Layer(new Grid { Width = 44, Height = 44, Margin = new Thickness(0, 0, 12, 0) }, Vb(DropdownAvatarVector, Icon(DropdownProfileIconPath, ProfileIcon), 30), DropdownAvatarText, DropdownAvatarEllipse);
            // Label and value row with a fixed 70-pixel label column, so the values in the four
            // detail rows line up.
            Grid Detail(string label, TextBlock value) { var g = Cols("70,*", Muted(New(label, 12)), T(value, "", 12)); g.Margin = new Thickness(0, 3, 0, 3); return g; }
            DropdownDisclaimerCard.Child = Muted(New("You are browsing as a guest. Sign in with Google to unlock the full report and keep your audit history.", 12));
            // Rounded inset note set 8 pixels below the buttons.
            DropdownDisclaimerCard.BorderThickness = new Thickness(1); DropdownDisclaimerCard.CornerRadius = new CornerRadius(8); DropdownDisclaimerCard.Padding = new Thickness(10); DropdownDisclaimerCard.Margin = new Thickness(0, 8, 0, 0);
            // The disclaimer uses the sub-card background and border brushes, so it stands apart
            // from the card around it.
            Themed(Themed(DropdownDisclaimerCard, Border.BackgroundProperty, "ThemeSubCardBgBrush"), Border.BorderBrushProperty, "ThemeSubCardBorderBrush");
            // A fixed 280-pixel width keeps the dropdown a constant size whatever its text. Box
            // gives it the card colours.
            var dropdownCard = Box(new Border { Width = 280 },
                Cols("Auto,*", dropdownAvatar, V(T(DropdownUserNameText, "", 15, true), Muted(T(DropdownPlanText, "", 12)))),
                Detail("Name", DropdownNameDetail), Detail("Country", DropdownCountryText), Detail("Email", DropdownEmailText), Detail("Mobile", DropdownMobileText),
                H(Btn(DropdownLogoutBtn, "Log out"), Btn(DropdownSignInBtn, "Sign in with Google")),
                DropdownDisclaimerCard,
                H(Link(DropdownPrivacyLink, "Privacy Policy"), Link(DropdownTermsLink, "Terms of Service")));
            // Clears the 6-pixel margin Card added, since the card is the popup's entire content.
            dropdownCard.Margin = new Thickness(0);
            // Setting the inherited text foreground on the card colours every TextBlock inside
            // that has no colour of its own.
            Themed(dropdownCard, TextElement.ForegroundProperty, "ThemeTextPrimaryBrush");
            // AllowsTransparency lets the card's rounded corners show without an opaque rectangle
            // behind them.
            ProfileDropdownPopup.AllowsTransparency = true;
            // The popup is given its card here; its placement is left to other code.
            ProfileDropdownPopup.Child = dropdownCard;

            // ---- Navigation tabs: Tag = the section id ShowTabSection and GetTabButtonById use ----
            Button Tab(Button b, string id, string label, TextBlock? lockIcon = null, Border? badge = null, TextBlock? badgeText = null)
            {
                b.Tag = id;
                b.Cursor = Cursors.Hand;
                var content = H(New(label, 13));
                // The padlock glyph sits 5 pixels after the label.
                if (lockIcon != null) content.Children.Add(M(T(lockIcon, "🔒", 10), 5, 0, 0, 0));
                // A count badge is added only when both its border and its text are supplied.
                // Overview passes neither and gets a plain label.
                if (badge != null && badgeText != null)
                {
                    badge.Child = T(badgeText, "", 11, true);
                    // The badge text is fixed white; the badge background is not set here.
                    badgeText.Foreground = Brushes.White;
                    badge.CornerRadius = new CornerRadius(8); badge.Padding = new Thickness(6, 0, 6, 0); badge.Margin = new Thickness(6, 0, 0, 0); badge.VerticalAlignment = VerticalAlignment.Center;
                    content.Children.Add(badge);
                }
                // The tab's content is a horizontal row of label, optional lock and optional
                // badge.
                b.Content = content;
                return b;
            }
            Fill(NavTabsWrapPanel,
                Tab(NavTabOverview, "section-overview", "Overview"),
                Tab(NavTabIssues, "issues-groups", "All Checks", LockIconIssues, BadgeIssuesBorder, BadgeIssuesText),
                Tab(NavTabOnPage, "section-onpage", "On-Page", LockIconOnpage, BadgeOnpageBorder, BadgeOnpageText),
                Tab(NavTabKeywords, "section-keywords", "Keywords", LockIconKeywords, BadgeKeywordsBorder, BadgeKeywordsText),
                Tab(NavTabTechnical, "section-technical", "Technical", LockIconTechnical, BadgeTechnicalBorder, BadgeTechnicalText),
                Tab(NavTabPerformance, "section-performance", "Performance", LockIconPerformance, BadgePerformanceBorder, BadgePerformanceText),
                Tab(NavTabSecurity, "section-security", "Security", LockIconSecurity, BadgeSecurityBorder, BadgeSecurityText),
                Tab(NavTabMobile, "section-mobile", "Mobile", LockIconMobile, BadgeMobileBorder, BadgeMobileText),
                Tab(NavTabAdvanced, "section-advanced", "Advanced", LockIconAdvanced, BadgeAdvancedBorder, BadgeAdvancedText),
                Tab(NavTabEeat, "section-eeat", "E-E-A-T", LockIconEeat, BadgeEeatBorder, BadgeEeatText),
                Tab(NavTabHistory, "section-history", "History", LockIconHistory, BadgeHistoryBorder, BadgeHistoryText));
            // The tab row is horizontal with 8-pixel outer margins and a 6-pixel top gap.
            NavTabsWrapPanel.Orientation = Orientation.Horizontal; NavTabsWrapPanel.Margin = new Thickness(8, 6, 8, 8);
            // The active-tab line is static: code only shows or hides it.
            btmActvSts.Height = 2; btmActvSts.VerticalAlignment = VerticalAlignment.Bottom; btmActvSts.Background = new SolidColorBrush(Color.FromRgb(0x02, 0x84, 0xC7));
            // A horizontally scrolling ScrollViewer measures its content with unlimited width, so
            // the WrapPanel never wraps and overflow scrolls sideways. The active line is layered
            // above the scroller in the same cell.
            StickyNavBar.Child = Layer(new Grid(), new ScrollViewer { Content = NavTabsWrapPanel, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled }, btmActvSts);
            // The nav bar starts hidden.
            StickyNavBar.Visibility = Visibility.Collapsed;

            // ---- Sub-header toolbar and its lock overlay (a sibling, so it is not blurred) ----
            HeaderUrlInput.Padding = new Thickness(6, 4, 6, 4); HeaderUrlInput.VerticalContentAlignment = VerticalAlignment.Center; HeaderUrlInput.BorderThickness = new Thickness(0);
            // The URL box stretches and the Audit button takes its natural width.
            HeaderSearchContainer.Child = Cols("*,Auto", HeaderUrlInput, Btn(HeaderSearchBtn, "Audit"));
            // The search container is capped at 560 pixels and kept at the left.
            HeaderSearchContainer.BorderThickness = new Thickness(1); HeaderSearchContainer.CornerRadius = new CornerRadius(8); HeaderSearchContainer.MaxWidth = 560; HeaderSearchContainer.HorizontalAlignment = HorizontalAlignment.Left;
            Themed(HeaderSearchContainer, Border.BorderBrushProperty, "ThemeInputBorderBrush");
            HeaderSearchContainer.Visibility = Visibility.Collapsed;
            // Search on the left, and rescan, copy and export actions on the right in an Auto
            // column.
            TopSubHeaderToolbar.Child = Cols("*,Auto", HeaderSearchContainer, H(Btn(RescanBtn, "↻ Rescan"), Btn(CopySummaryBtn, "Copy summary"), Btn(ExportJsonBtn, "Export JSON")));
            // A 1-pixel bottom line in the card border colour separates the toolbar from the body.
            TopSubHeaderToolbar.Padding = new Thickness(12, 6, 12, 6); TopSubHeaderToolbar.BorderThickness = new Thickness(0, 0, 0, 1);
            Themed(TopSubHeaderToolbar, Border.BorderBrushProperty, "ThemeCardBorderBrush");
            TopSubHeaderToolbar.Visibility = Visibility.Collapsed;
            // The overlay holds only its backdrop. It is placed in the toolbar's row after the
            // toolbar, so it draws over it without being part of it.
            TopSubHeaderOverlay.Children.Add(TopSubHeaderOverlayBackdrop);
            TopSubHeaderOverlay.Visibility = Visibility.Collapsed;

            // ---- Landing view: chips carry the URL to audit in their Tag ----
            LandingUrlInput.Height = 42; LandingUrlInput.FontSize = 15; LandingUrlInput.Padding = new Thickness(8, 0, 8, 0); LandingUrlInput.VerticalContentAlignment = VerticalAlignment.Center;
            Btn(LandingAuditBtn, "Run SEO Audit").Height = 42;
            var headline = Title("Audit any website's SEO in seconds", 30);
            var subline = Muted(New("Enter a website address (for example https://example.com) to check its on-page SEO, keywords, performance, security, mobile and E-E-A-T signals.", 14));
            // Both landing lines are centre-aligned, matching the centred layout.
            headline.TextAlignment = subline.TextAlignment = TextAlignment.Center;
            // Each chip shows a short name and keeps the full URL in Tag, so a click handler can
            // read the address without parsing the label.
            Fill(suggestionChipsBtnParent, Muted(New("Try:", 12)),
                Btn(SuggestionChip1, "example.com", "https://example.com"), Btn(SuggestionChip2, "wikipedia.org", "https://www.wikipedia.org"),
                Btn(SuggestionChip3, "python.org", "https://www.python.org"), Btn(SuggestionChip4, "mozilla.org", "https://www.mozilla.org"));
            // The chips run in a centred horizontal row after the "Try:" label.
            suggestionChipsBtnParent.Orientation = Orientation.Horizontal; suggestionChipsBtnParent.HorizontalAlignment = HorizontalAlignment.Center;
            // A UniformGrid of 4 columns gives the four highlight cards equal widths whatever
            // their text length.
            var highlights = Fill(new UniformGrid { Columns = 4, Margin = new Thickness(0, 24, 0, 0) },
                Card(LandingHighlightCard1, Title("On-page & keywords", 14), Muted(New("Titles, meta tags, headings, images, social tags and keyword placement.", 12))),
                Card(LandingHighlightCard2, Title("Performance", 14), Muted(New("Core Web Vitals estimates, page weight and requests by type.", 12))),
                Card(LandingHighlightCard3, Title("Technical & security", 14), Muted(New("Crawlability, robots.txt, sitemap, HTTPS and security headers.", 12))),
                Card(LandingHighlightCard4, Title("E-E-A-T", 14), Muted(New("Experience, expertise, authoritativeness and trust signals.", 12))));
            var landingInput = Cols("*,Auto", LandingUrlInput, LandingAuditBtn);
            landingInput.Margin = new Thickness(0, 20, 0, 10);
            var landing = V(headline, subline, landingInput, suggestionChipsBtnParent, highlights);
            // MaxWidth 920 and vertical centring keep the landing content in a centred column on
            // wide windows.
            landing.MaxWidth = 920; landing.Margin = new Thickness(24); landing.VerticalAlignment = VerticalAlignment.Center;
            LandingGrid.Children.Add(landing);

            // ---- Scanning view: the steps scroll inside a bounded viewer ----
            ScanningStepsScrollViewer.Content = ScanningStepsPanel;
            // Past 320 pixels the steps list scrolls inside the card instead of growing it.
            ScanningStepsScrollViewer.MaxHeight = 320; ScanningStepsScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto; ScanningStepsScrollViewer.Margin = new Thickness(0, 12, 0, 0);
            ScanningProgressBar.Height = 8;
            // The bar stretches and the percentage gets a fixed 50-pixel column, so changes in
            // text width never shift the bar.
            var scanProgress = Cols("*,50", ScanningProgressBar, T(ScanningPercentText, "0%", 13, true));
            ScanningPercentText.TextAlignment = TextAlignment.Right;
            // Box sets the card's children and theme colours first. The lines after it override
            // its width and padding.
            Box(ScanningCardBorder, Title("Auditing website…", 18), Muted(T(ScanningUrlText, "", 13)), scanProgress, ScanningStepsScrollViewer);
            // Fixed width 580 and padding 24, centred in the scanning area.
            ScanningCardBorder.Width = 580; ScanningCardBorder.Padding = new Thickness(24); ScanningCardBorder.HorizontalAlignment = HorizontalAlignment.Center; ScanningCardBorder.VerticalAlignment = VerticalAlignment.Center;
            ScanningGrid.Children.Add(ScanningCardBorder);
            // The scanning view starts hidden.
            ScanningGrid.Visibility = Visibility.Collapsed;

            // ---- Dashboard overview ----
            var scoreStats = H(Stat(StatFailedText, "Failed"), Stat(StatWarningText, "Warnings"), Stat(StatPassedText, "Passed"));
            // Each of the three stats gets 10 pixels on each side.
            foreach (FrameworkElement s in scoreStats.Children) s.Margin = new Thickness(10, 0, 10, 0);
            scoreStats.HorizontalAlignment = HorizontalAlignment.Center;
            // The grade pill is centred under the dial rather than right-aligned.
            Pill(ScoreGradeBadge, ScoreGradeLabel).HorizontalAlignment = HorizontalAlignment.Center;
            ScoreGradeBadge.Margin = new Thickness(0, 8, 0, 8);
            // A shadow with depth 0 spreads evenly around the arc, giving a glow rather than an
            // offset shadow. Only the overall score arc gets it.
            OverallScoreDialArc.Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 12, ShadowDepth = 0, Opacity = 0.5 };
            // The radar canvas is fixed at 220 square.
            RadarCanvas.Width = RadarCanvas.Height = 220;
            // The link brings the methodology card below into view.
            var howScoreLink = Link(new TextBlock(), "How is this score calculated?");
            howScoreLink.HorizontalAlignment = HorizontalAlignment.Center;
            // This is the one link in the layout that has a handler attached here.
            howScoreLink.MouseDown += HowScoreCalculated_MouseDown;
            // The dial and radar cards take their natural width and Category Scores fills the
            // space between them.
            var chartsRow = Cols("Auto,*,Auto",
                Card(overCircleChart, T(seoHealthScoreTitle, "SEO Health Score", 15, true), Dial(OverallScoreDialArc, ScoreNumText, 136, 58, 10, 34), ScoreGradeBadge, scoreStats, howScoreLink),
                Card(overSevenPillChart, Title("Category Scores"), CategoryScoresPanel),
                Card(overRadarChart, Title("Score Radar"), RadarCanvas));
            seoHealthScoreTitle.HorizontalAlignment = HorizontalAlignment.Center;
            // Seven columns, one for each of the seven stat cards below.
            seoCardScoreSec.Columns = 7;
            Fill(seoCardScoreSec,
                Card(oveSeoSco, Stat(StatSeoScoreText, "SEO Score")), Card(oveEeatSco, Stat(StatEeatScoreText, "E-E-A-T Score")),
                Card(ovePassSco, Stat(StatPassedCountText, "Passed")), Card(oveWarSco, Stat(StatWarningCountText, "Warnings")),
                Card(oveFailSco, Stat(StatFailedCountText, "Failed")), Card(oveTestSco, Stat(StatTestsRunText, "Tests Run")),
                Card(oveSizeSco, Stat(StatPageSizeText, "Page Size")));
            // Vital card: label and value on one row, then a progress bar below.
            Border Vital(Border card, string label, TextBlock value, ProgressBar bar) => Card(card, Cols("*,Auto", New(label, 12), T(value, "", 14, true)), Bar(bar));
            // The uplift pill starts hidden.
            PriorityUpliftBadge.Visibility = Visibility.Collapsed;
            // The search-preview URL follows the secondary theme colour.
            Themed(SerpUrlText, TextBlock.ForegroundProperty, "ThemeTextSecondaryBrush");
            // The search-preview title uses a fixed colour rather than a theme brush.
            SerpTitleText.Foreground = new SolidColorBrush(Color.FromRgb(0x3B, 0x82, 0xF6));
            // Three equal columns for priority fixes, web vitals and the search preview.
            var insightsRow = Cols("*,*,*",
                Card(ovePrioFix, TitleRow("Priority Fixes", Pill(PriorityUpliftBadge, PriorityUpliftText)), PriorityFixesPanel, Btn(ViewAllIssuesBtn, "View all issues →")),
                Card(oveVitaFix, TitleRow("Core Web Vitals", Pill(CwvOverallStatusPill, CwvOverallStatusText)),
                    Vital(OverviewLcpCard, "LCP · Largest Contentful Paint", LcpEstimatedText, LcpProgressBar),
                    Vital(OverviewClsCard, "CLS · Cumulative Layout Shift", ClsEstimatedText, ClsProgressBar),
                    Vital(OverviewInpCard, "INP · Interaction to Next Paint", InpEstimatedText, InpProgressBar),
                    Btn(ViewFullPerformanceBtn, "Full performance report →")),
                Card(oveSrcSc, TitleRow("Google Search Preview", Muted(T(SerpTitleLenText, "", 11.5))), T(SerpUrlText, "", 12), T(SerpTitleText, "", 16), Muted(T(SerpDescText, "", 12.5)), Btn(ViewFullSnippetBtn, "Open SERP preview →")));
            // Buttons stretch to the full card width in a StackPanel by default, so these three
            // are set back to their natural width at the left.
            foreach (var b in new[] { ViewAllIssuesBtn, ViewFullPerformanceBtn, ViewFullSnippetBtn }) b.HorizontalAlignment = HorizontalAlignment.Left;

            // The E-E-A-T block appears on the overview and in its own section, with separate fields.
            StackPanel EeatBlock(Border compBadge, TextBlock compText, Border dialCard, Path arc, TextBlock dialScore, Border dialPill, TextBlock dialPillText,
                Border expCard, Border expIcon, Border expBadge, TextBlock expScore, TextBlock expGrade, TextBlock expCount, ProgressBar expBar,
                Border extCard, Border extIcon, Border extBadge, TextBlock extScore, TextBlock extGrade, TextBlock extCount, ProgressBar extBar,
                Border authCard, Border authIcon, Border authBadge, TextBlock authScore, TextBlock authGrade, TextBlock authCount, ProgressBar authBar,
                Border trustCard, Border trustIcon, Border trustBadge, TextBlock trustScore, TextBlock trustGrade, TextBlock trustCount, ProgressBar trustBar,
                Button viewBtn)
            {
                // The composite score pill goes at the right of the block's title row.
                var head = TitleRow("E-E-A-T Quality Score", Pill(compBadge, compText));
                // The 6-pixel side margins match Card's margin, so the heading lines up with the
                // card edges beneath it.
                head.Margin = new Thickness(6, 16, 6, 0);
                // The view button keeps its natural width at the left.
                Btn(viewBtn, "View full E-E-A-T audit →").HorizontalAlignment = HorizontalAlignment.Left;
                // The dial card takes its natural width and the four dimension cards share the
                // rest in equal star columns.
                return V(head, Cols("Auto,*,*,*,*",
                    DialCard(dialCard, arc, dialScore, dialPill, dialPillText),
                    DimCard(expCard, expIcon, "🧭", "Experience", expBadge, expScore, expGrade, expCount, expBar),
                    DimCard(extCard, extIcon, "🎓", "Expertise", extBadge, extScore, extGrade, extCount, extBar),
                    DimCard(authCard, authIcon, "🏛", "Authoritativeness", authBadge, authScore, authGrade, authCount, authBar),
                    DimCard(trustCard, trustIcon, "🛡", "Trustworthiness", trustBadge, trustScore, trustGrade, trustCount, trustBar)), viewBtn);
            }
            // Overview copy of the E-E-A-T block, built from the Overview-prefixed fields.
            var overviewEeat = EeatBlock(OverviewEeatCompositeBadge, OverviewEeatCompositePillText, OverviewEeatDialCard, OverviewEeatDialArc, OverviewEeatDialScoreText, OverviewEeatDialPillBorder, OverviewEeatDialPillText,
                OverviewEeatExpCard, OverviewEeatExpIconBorder, OverviewEeatExpScoreBadge, OverviewEeatExpScoreText, OverviewEeatExpGradeText, OverviewEeatExpCountText, OverviewEeatExpProgress,
                OverviewEeatExtCard, OverviewEeatExtIconBorder, OverviewEeatExtScoreBadge, OverviewEeatExtScoreText, OverviewEeatExtGradeText, OverviewEeatExtCountText, OverviewEeatExtProgress,
                OverviewEeatAuthCard, OverviewEeatAuthIconBorder, OverviewEeatAuthScoreBadge, OverviewEeatAuthScoreText, OverviewEeatAuthGradeText, OverviewEeatAuthCountText, OverviewEeatAuthProgress,
                OverviewEeatTrustCard, OverviewEeatTrustIconBorder, OverviewEeatTrustScoreBadge, OverviewEeatTrustScoreText, OverviewEeatTrustGradeText, OverviewEeatTrustCountText, OverviewEeatTrustProgress,
                OverviewViewFullEeatBtn);
            // The methodology card sits after the E-E-A-T block.
            Card(ScoringMethodologyCard, Title("How the score is calculated"),
                Muted(New("Every check is rated passed, warning or failed. Each category score (on-page, technical, performance, security, mobile, advanced and E-E-A-T) reflects its checks, and the overall SEO health score combines the categories. Priority fixes list the failed and warning checks, most severe first.", 12.5)));
            // Box with the unlock content; the padding of 24 below replaces Box's padding of 14.
            Box(OverviewUnlockPromptBorder, UnlockCard(ovrlyOverviewIcnBorder, ovrlyOverviewIcn, ovrlyOverviewTtl, ovrlyOverviewSub, topOverlaySignInBtn, OverviewOverlayPrivacyLink, OverviewOverlayTermsLink));
            OverviewUnlockPromptBorder.Padding = new Thickness(24);
            // The overview unlock prompt starts hidden.
            OverviewUnlockPromptBorder.Visibility = Visibility.Collapsed;
            // Overview order from top to bottom: charts, score stats, insights, E-E-A-T,
            // methodology, unlock prompt.
            Fill(SectionOverviewContainer, chartsRow, seoCardScoreSec, insightsRow, overviewEeat, ScoringMethodologyCard, OverviewUnlockPromptBorder);

            // ---- All checks: filter pills carry the status word they filter on ----
            var pills = Fill(new WrapPanel { Margin = new Thickness(6, 0, 6, 4) },
                Btn(FilterAllBtn, "All Tests", "all"), Btn(FilterFailedBtn, "Failed", "failed"), Btn(FilterWarningBtn, "Warnings", "warning"),
                Btn(FilterPassedBtn, "Passed", "passed"), Btn(FilterUnableBtn, "Unable", "unable-to-check"), Btn(FilterNaBtn, "N/A", "not-applicable"));
            // The cast to Button holds because only Buttons were added to this panel. Each pill
            // gets a border and 8 pixels of spacing to the right and below.
            foreach (Button p in pills.Children) { p.BorderThickness = new Thickness(1); p.Margin = new Thickness(0, 0, 8, 8); }
            // The search box has a transparent background and no border, so the surrounding border
            // and the placeholder beneath define how it looks.
            TestSearchBox.Background = Brushes.Transparent; TestSearchBox.BorderThickness = new Thickness(0); TestSearchBox.Padding = new Thickness(6); TestSearchBox.VerticalContentAlignment = VerticalAlignment.Center;
            Themed(TestSearchBox, ForegroundProperty, "ThemeTextPrimaryBrush");
            Muted(T(SearchPlaceholderText, "Search checks by name, description or value…", 13)).Margin = new Thickness(10, 0, 0, 0);
            // Clicks pass through the placeholder to the text box under it. Without this, clicking
            // on the hint text would not focus the box.
            SearchPlaceholderText.IsHitTestVisible = false;
            // The placeholder is layered over the box in the same cell. Nothing here hides it once
            // text is typed.
            issueSrcInptSctn.Child = Layer(new Grid(), TestSearchBox, SearchPlaceholderText);
            issueSrcInptSctn.BorderThickness = new Thickness(1); issueSrcInptSctn.CornerRadius = new CornerRadius(8); issueSrcInptSctn.Margin = new Thickness(6, 0, 6, 8);
            var issuesTitle = Title("All SEO Checks", 20);
            issuesTitle.Margin = new Thickness(6, 6, 6, 10);
            // Order: title, filter pills, search box, then the panel of test cards.
            Fill(SectionIssuesContainer, issuesTitle, pills, issueSrcInptSctn, IssuesTestCardsPanel);

            // ---- On-page ----
            Border LenBox(Border b, TextBlock label, string caption, TextBlock val, TextBlock status)
            {
                // Label, value and status in one row, with a 6-pixel gap before the value.
                b.Child = H(T(label, caption, 12, true), M(T(val, "", 12, true), 6, 0, 0, 0), T(status, "", 12));
                // Each length box has a 1-pixel border and rounded corners, with 6 pixels of space
                // on its right.
                b.BorderThickness = new Thickness(1); b.CornerRadius = new CornerRadius(8); b.Padding = new Thickness(10, 6, 10, 6); b.Margin = new Thickness(0, 10, 6, 0);
                return b;
            }
            // The on-page search-preview URL follows the secondary theme colour.
            Themed(OnPageSerpUrlText, TextBlock.ForegroundProperty, "ThemeTextSecondaryBrush");
            // The on-page search-preview title uses the same fixed colour as the overview preview.
            OnPageSerpTitleText.Foreground = new SolidColorBrush(Color.FromRgb(0x3B, 0x82, 0xF6));
            // The count starts at "0" under its H level label.
            Border HeadingTile(Border tile, string level, TextBlock count) { Card(tile, Muted(New(level, 12, true)), T(count, "0", 20, true)); return tile; }
            // The image totals come first, then the missing-alt pill, then the responsive and
            // modern-format tiles.
            var imageStats = H(V(T(ImageStatTotalNum, "0", 20, true), Muted(New("Images", 11.5))),
                Pill(ImageStatMissingBorder, ImageStatMissingText, "0 missing alt"),
                ImageStatResponsiveBorder,
                ImageStatModernBorder);
            // The responsive and modern-format tiles are built the same way from tuples. Each
            // pairs its ratio field, label field and caption.
            foreach (var (tile, ratio, label, caption) in new[] { (ImageStatResponsiveBorder, ImageStatResponsiveRatio, ImageStatResponsiveLabel, "Responsive"), (ImageStatModernBorder, ImageStatModernRatio, ImageStatModernLabel, "Modern format") })
            {
                // Each tile's ratio starts at "0/0", with its caption 5 pixels after it.
                tile.Child = H(T(ratio, "0/0", 12, true), M(T(label, caption, 12), 5, 0, 0, 0));
                // The tiles get the same border, radius and padding as a pill.
                tile.BorderThickness = new Thickness(1); tile.CornerRadius = new CornerRadius(10); tile.Padding = new Thickness(8, 2, 8, 2); tile.VerticalAlignment = VerticalAlignment.Center;
            }
            // Every image stat gets 12 pixels of space on its right.
            foreach (FrameworkElement s in imageStats.Children) s.Margin = new Thickness(0, 0, 12, 0);
            Themed(HeadingOutlineBox, ForegroundProperty, "ThemeTextPrimaryBrush");
            // A read-only TextBox rather than a TextBlock, so the heading outline can be selected
            // and copied. Consolas keeps indentation aligned.
            HeadingOutlineBox.IsReadOnly = true; HeadingOutlineBox.TextWrapping = TextWrapping.Wrap; HeadingOutlineBox.FontFamily = new FontFamily("Consolas");
            // Beyond 280 pixels the outline scrolls inside its own box.
            HeadingOutlineBox.Background = Brushes.Transparent; HeadingOutlineBox.BorderThickness = new Thickness(0); HeadingOutlineBox.MaxHeight = 280; HeadingOutlineBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // On-page order: header, search preview, social tags side by side, heading counts,
            // outline, image audit, then the list of checks.
            Fill(SectionOnPageContainer,
                SectionHead(sectionOnPageHeader, "On-Page SEO", OnPageScoreBorder, OnPageScoreBadge),
                Card(onPageGglSrcSeo, TitleRow("Google SERP Preview", Pill(OnPageSerpIndexBadge, OnPageSerpIndexText)),
                    T(OnPageSerpUrlText, "", 12), T(OnPageSerpTitleText, "", 16), Muted(T(OnPageSerpDescText, "", 12.5)),
                    Cols("*,*", LenBox(OnPageSerpTitleLenBorder, OnPageSerpTitleLenLabel, "Title length:", OnPageSerpTitleLenVal, OnPageSerpTitleLenStatus),
                        LenBox(OnPageSerpDescLenBorder, OnPageSerpDescLenLabel, "Description length:", OnPageSerpDescLenVal, OnPageSerpDescLenStatus))),
                Cols("*,*", Card(onPageOpnGrph, Title("Open Graph Tags"), OpenGraphListPanel), Card(onPageTwitterSeo, Title("Twitter Card Tags"), TwitterListPanel)),
                Box(new Border(), TitleRow("Heading Structure", Pill(HeadingH1StatusBadge, HeadingH1StatusText)),
                    Fill(new UniformGrid { Columns = 6 }, HeadingTile(onPgeH1, "H1", H1CountText), HeadingTile(onPgeH2, "H2", H2CountText), HeadingTile(onPgeH3, "H3", H3CountText),
                        HeadingTile(onPgeH4, "H4", H4CountText), HeadingTile(onPgeH5, "H5", H5CountText), HeadingTile(onPgeH6, "H6", H6CountText))),
                Card(onPageTagHierarchy, Title("Heading Hierarchy"), HeadingOutlineBox),
                Box(new Border(), TitleRow("Image Audit", Pill(ImageAuditStatusBadge, ImageAuditStatusText)), imageStats,
                    HeaderRow(ImageAuditColumnWidths, "Image", "Alt text", "Size", "Format", "Responsive", "Status"), ImageAuditRowsPanel),
                M(Title("On-Page Checks"), 6, 10, 6, 4), OnPageTestsPanel);

            // ---- Keywords ----
            Fill(SectionKeywordsContainer,
                M(Title("Keyword Analysis", 20), 6, 6, 6, 4),
                Box(new Border(), Title("Most Common Keywords"), CommonKeywordsBarsPanel),
                Box(new Border(), Title("Keyword Cloud"), KeywordCloudWrapPanel),
                Box(new Border(), Title("Keyword Placement Matrix"), HeaderRow(new[] { 2.4, 1, 1.2, 1, 1, 1, 1 }, "Keyword", "Title", "Description", "H1", "Headings", "Body", "URL"), KeywordMatrixRowsPanel),
                Box(new Border(), Title("Related Keywords"), RelatedKeywordsPanel));

            // ---- Technical, security, mobile, advanced: header card and test cards ----
            Fill(SectionTechnicalContainer, SectionHead(sectionTechHeader, "Technical SEO", TechnicalScoreBorder, TechnicalScoreBadge), TechnicalTestsPanel);
            // Security, mobile and advanced each consist of just a score header card and a panel
            // of test cards.
            Fill(SectionSecurityContainer, SectionHead(SecurityTestsPanelHeader, "Security", SecurityScoreBorder, SecurityScoreBadge), SecurityTestsPanel);
            Fill(SectionMobileContainer, SectionHead(MobileTestsPanelHeader, "Mobile Friendliness", MobileScoreBorder, MobileScoreBadge), MobileTestsPanel);
            Fill(SectionAdvancedContainer, SectionHead(AdvancedTestsPanelHeader, "Advanced SEO", AdvancedScoreBorder, AdvancedScoreBadge), AdvancedTestsPanel);

            // ---- Performance ----
            Border Metric(Border card, Border accent, string label, TextBlock value, Border badge, TextBlock badgeText)
            {
                // A 4-pixel coloured strip at the top of each metric card, with 10 pixels of space
                // below it.
                accent.Height = 4; accent.CornerRadius = new CornerRadius(2); accent.Margin = new Thickness(0, 0, 0, 10);
                // The metric badge sits at the left, under the value, instead of Pill's default
                // right alignment.
                Pill(badge, badgeText).HorizontalAlignment = HorizontalAlignment.Left;
                return Card(card, accent, Muted(New(label, 12, true)), T(value, "", 24, true), badge);
            }
            // The pie canvas is fixed at 130 square.
            PerfPieCanvas.Width = PerfPieCanvas.Height = 130;
            // The legend is vertically centred between the pie and the bars, with 16 pixels on
            // each side.
            PerfPieLegendPanel.Margin = new Thickness(16, 0, 16, 0); PerfPieLegendPanel.VerticalAlignment = VerticalAlignment.Center;
            // Performance order: header, three metric cards, requests chart, then the list of
            // checks.
            Fill(SectionPerformanceContainer,
                SectionHead(sectionPerformanceHeader, "Performance", PerformanceScoreBorder, PerformanceScoreBadge),
                Cols("*,*,*", Metric(PerfLcpCard, PerfLcpAccent, "LCP · Largest Contentful Paint", PerfLcpValueText, PerfLcpBadgeBorder, PerfLcpBadgeText),
                    Metric(PerfInpCard, PerfInpAccent, "INP · Interaction to Next Paint", PerfInpValueText, PerfInpBadgeBorder, PerfInpBadgeText),
                    Metric(PerfClsCard, PerfClsAccent, "CLS · Cumulative Layout Shift", PerfClsValueText, PerfClsBadgeBorder, PerfClsBadgeText)),
                Card(performanceChartContainer, Title("Requests by Type"), Cols("Auto,Auto,*", PerfPieCanvas, PerfPieLegendPanel, PerfRequestsBarsPanel)),
                M(Title("Performance Checks"), 6, 10, 6, 4), PerformanceTestsPanel);

            // ---- E-E-A-T section ----
            Border Hero(Border pill, string label, TextBlock value) => Card(pill, Muted(New(label, 11.5)), T(value, "", 18, true));
            // Three hero cards: E-E-A-T score, signals passed and rating.
            var heroPills = H(Hero(EeatPill1, "E-E-A-T score", EeatHeroScoreText), Hero(EeatPill2, "Signals passed", EeatHeroPassedText), Hero(EeatPill3, "Rating", EeatHeroRatingText));
            // The row's -6 left margin cancels the first card's 6-pixel margin, so the first card
            // lines up with the heading text above.
            heroPills.Margin = new Thickness(-6, 8, 0, 0);
            // Each dimension block is a plain border with only a margin, not a card: a title row
            // with a badge, then that dimension's cards panel.
            Border DimSection(Border b, string title, Border badge, TextBlock badgeText, StackPanel cards)
            {
                b.Child = V(TitleRow(title, Pill(badge, badgeText)), cards);
                b.Margin = new Thickness(6, 16, 6, 0);
                return b;
            }
            // The second use of EeatBlock, built from the SectionEeat fields, sits under the
            // section heading card.
            Fill(SectionEeatContainer,
                Card(eeatHead, Title("E-E-A-T Quality Audit", 20), Muted(New("Experience, Expertise, Authoritativeness and Trustworthiness signals found on the page.", 13)), heroPills),
                EeatBlock(SectionEeatCompositeBadge, SectionEeatCompositePillText, SectionEeatDialCard, SectionEeatDialArc, SectionEeatDialScoreText, SectionEeatDialPillBorder, SectionEeatDialPillText,
                    SectionEeatExpCard, SectionEeatExpIconBorder, SectionEeatExpScoreBadge, SectionEeatExpScoreText, SectionEeatExpGradeText, SectionEeatExpCountText, SectionEeatExpProgress,
                    SectionEeatExtCard, SectionEeatExtIconBorder, SectionEeatExtScoreBadge, SectionEeatExtScoreText, SectionEeatExtGradeText, SectionEeatExtCountText, SectionEeatExtProgress,
                    SectionEeatAuthCard, SectionEeatAuthIconBorder, SectionEeatAuthScoreBadge, SectionEeatAuthScoreText, SectionEeatAuthGradeText, SectionEeatAuthCountText, SectionEeatAuthProgress,
                    SectionEeatTrustCard, SectionEeatTrustIconBorder, SectionEeatTrustScoreBadge, SectionEeatTrustScoreText, SectionEeatTrustGradeText, SectionEeatTrustCountText, SectionEeatTrustProgress,
                    SectionViewFullEeatBtn),
                DimSection(EeatDimensionCardsStart, "Experience", EeatExpHeaderBadgeBorder, EeatExpHeaderBadgeText, EeatExpCardsGrid),
                DimSection(eeatExpertiseSctn, "Expertise", EeatExtHeaderBadgeBorder, EeatExtHeaderBadgeText, EeatExtCardsGrid),
                DimSection(eeatAuthoritativenessSctn, "Authoritativeness", EeatAuthHeaderBadgeBorder, EeatAuthHeaderBadgeText, EeatAuthCardsGrid),
                DimSection(eeatTrustworthinessSctn, "Trustworthiness", EeatTrustHeaderBadgeBorder, EeatTrustHeaderBadgeText, EeatTrustCardsGrid));

            // ---- History: loading, signed-out, table and empty states ----
            AuditHistoryHeaderIconBorder.Child = Icon(AuditHistoryHeaderIconPath, "F0 M2,12 A10,10 0 1 1 22,12 A10,10 0 1 1 2,12 Z M4,12 A8,8 0 1 0 20,12 A8,8 0 1 0 4,12 Z M11,6 H13 V11.4 L16.6,14 L15.4,15.6 L11,12.6 Z");
            // A 36-pixel rounded square with padding of 8 leaves 20 pixels for the clock icon, 10
            // pixels left of the title.
            AuditHistoryHeaderIconBorder.Width = AuditHistoryHeaderIconBorder.Height = 36; AuditHistoryHeaderIconBorder.CornerRadius = new CornerRadius(10); AuditHistoryHeaderIconBorder.BorderThickness = new Thickness(1); AuditHistoryHeaderIconBorder.Padding = new Thickness(8); AuditHistoryHeaderIconBorder.Margin = new Thickness(0, 0, 10, 0);
            // Icon, a stretching title, and the clear button at its natural width.
            var historyHead = Cols("Auto,*,Auto", AuditHistoryHeaderIconBorder, Title("Audit History", 20), Btn(ClearHistoryBtn, "Clear history"));
            historyHead.Margin = new Thickness(6, 6, 6, 8);
            // The loading, signed-out, table and empty states are stacked one after another. This
            // method sets no visibility on any of them.
            Box(HistoryLoadingPanel, Muted(New("Loading audit history…")));
            // The signed-out state shows a message and a sign-in button.
            Box(HistorySignedOutStatePanel, New("Sign in to keep and view your audit history."), Btn(HistorySignInBtn, "Sign in with Google"));
            HistorySignInBtn.HorizontalAlignment = HorizontalAlignment.Left;
            // The table header's star widths sum to 8.3, and the Website column takes the largest
            // share.
            Fill(HistoryTableContainer, HeaderRow(new[] { 2.4, 1.6, 1.3, 1.8, 1.2 }, "Website", "Date", "Score", "Results", "Actions"), HistoryListPanel);
            HistoryTableContainer.Margin = new Thickness(6, 0, 6, 0);
            Box(HistoryEmptyStatePanel, Muted(New("No audits yet. Run an audit and it will appear here.")));
            // History order: header, then the four states.
            Fill(SectionHistoryContainer, historyHead, HistoryLoadingPanel, HistorySignedOutStatePanel, HistoryTableContainer, HistoryEmptyStatePanel);

            // ---- Detailed sections: all ten in one cell, the unlock overlay as a sibling layer ----
            Layer(DetailedSectionsGrid, SectionIssuesContainer, SectionOnPageContainer, SectionKeywordsContainer, SectionTechnicalContainer, SectionPerformanceContainer,
                SectionSecurityContainer, SectionMobileContainer, SectionAdvancedContainer, SectionEeatContainer, SectionHistoryContainer);
            // The second UnlockCard call, built from the ovrly fields, so it does not clash with
            // the overview prompt.
            UnlockOverlayBorder.Child = UnlockCard(ovrlyIcnBorder, ovrlyIcn, ovrlyTtl, ovrlySub, OverlaySignInBtn, OverlayPrivacyLink, OverlayTermsLink);
            UnlockOverlayBorder.BorderThickness = new Thickness(1); UnlockOverlayBorder.CornerRadius = new CornerRadius(14); UnlockOverlayBorder.Padding = new Thickness(28);
            // The overlay card is pinned 40 pixels from the top and centred, rather than in the
            // middle of a tall content area.
            UnlockOverlayBorder.HorizontalAlignment = HorizontalAlignment.Center; UnlockOverlayBorder.VerticalAlignment = VerticalAlignment.Top; UnlockOverlayBorder.Margin = new Thickness(0, 40, 0, 0);
            UnlockOverlayBorder.Visibility = Visibility.Collapsed;
            // The backdrop goes in first, so the unlock card draws above it. The whole overlay
            // starts hidden.
            Layer(DetailedSectionsOverlay, DetailedSectionsOverlayBackdrop, UnlockOverlayBorder).Visibility = Visibility.Collapsed;
            // The sections and their overlay share a cell in the host, so the overlay covers the
            // sections. The host starts hidden.
            Layer(DetailedSectionsHostGrid, DetailedSectionsGrid, DetailedSectionsOverlay).Visibility = Visibility.Collapsed;

            // The audited URL stretches, and the timestamp stays at its natural width on the
            // right.
            var meta = Cols("*,Auto", T(MetaAuditedUrlText, "", 14, true), Muted(T(MetaTimestampText, "", 12)));
            meta.Margin = new Thickness(6, 0, 6, 4);
            // The dashboard's single scrolling column: meta line, overview, then the detailed
            // sections. The outer margin is 12.
            DashboardScrollViewer.Content = M(V(meta, SectionOverviewContainer, DetailedSectionsHostGrid), 12, 12, 12, 12);
            // With horizontal scrolling disabled, the content is measured at the viewport width,
            // so text wraps instead of overflowing sideways.
            DashboardScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto; DashboardScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            DashboardScrollViewer.Visibility = Visibility.Collapsed;

            // ---- Footer ----
            parentCoBorder.Child = Muted(parentCoLink);
            parentCoLink.FontSize = 11.5; parentCoLink.TextDecorations = TextDecorations.Underline;
            // A transparent background and hand cursor make the whole border area act as the click
            // target.
            parentCoBorder.Background = Brushes.Transparent; parentCoBorder.Cursor = Cursors.Hand;
            // App name and version sit 10 pixels apart at the left.
            var footerLeft = H(Muted(T(FooterAppNameText, "", 11.5)), M(Muted(T(FooterAppVersionText, "", 11.5)), 10, 0, 0, 0));
            AppFooterBorder.Child = Cols("*,Auto", footerLeft, H(Muted(New("by ", 11.5)), parentCoBorder));
            // Only the bottom corners are rounded; a 1-pixel top line separates the footer.
            AppFooterBorder.CornerRadius = new CornerRadius(0, 0, 6, 6); AppFooterBorder.Padding = new Thickness(14, 6, 14, 6); AppFooterBorder.BorderThickness = new Thickness(0, 1, 0, 0);
            Themed(AppFooterBorder, Border.BorderBrushProperty, "ThemeCardBorderBrush");

            // ---- Sign-in loading overlay: the animated transforms sit on its spinner parts ----
            var outerRing = new Ellipse { Width = 72, Height = 72, StrokeThickness = 4, Stroke = new SolidColorBrush(Color.FromRgb(0x42, 0x85, 0xF4)), StrokeDashArray = new DoubleCollection { 6, 4 }, RenderTransform = BodyLoadingSpinnerRotate, RenderTransformOrigin = new Point(0.5, 0.5) };
            // The inner ring is smaller, with its own rotation field, so the two rings can turn
            // independently.
            var innerRing = new Ellipse { Width = 52, Height = 52, StrokeThickness = 3, Stroke = new SolidColorBrush(Color.FromRgb(0x34, 0xA8, 0x53)), StrokeDashArray = new DoubleCollection { 4, 4 }, RenderTransform = BodyLoadingInnerRotate, RenderTransformOrigin = new Point(0.5, 0.5) };
            // The logo letter scales about its centre through the GoogleLogoScale field.
            var logo = new TextBlock { Text = "G", FontSize = 24, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, RenderTransform = GoogleLogoScale, RenderTransformOrigin = new Point(0.5, 0.5) };
            // ClipToBounds cuts off the moving inner bar at the 220-pixel track, so it appears to
            // slide through the track rather than past it.
            ShimmerProgressBar.Width = 220; ShimmerProgressBar.Height = 4; ShimmerProgressBar.CornerRadius = new CornerRadius(2); ShimmerProgressBar.ClipToBounds = true; ShimmerProgressBar.Margin = new Thickness(0, 16, 0, 12);
            ShimmerProgressBar.Background = new SolidColorBrush(Color.FromArgb(0x33, 0x80, 0x80, 0x80));
            // The moving bar is 100 of the 220 pixels, starts at the left and moves through
            // ShimmerProgressTranslate.
            ShimmerProgressBar.Child = new Border { Width = 100, HorizontalAlignment = HorizontalAlignment.Left, Background = new SolidColorBrush(Color.FromRgb(0x42, 0x85, 0xF4)), RenderTransform = ShimmerProgressTranslate };
            // An 8-pixel dot sits before the status text.
            PulsingStatusDot.Width = PulsingStatusDot.Height = 8; PulsingStatusDot.Fill = new SolidColorBrush(Color.FromRgb(0x34, 0xA8, 0x53)); PulsingStatusDot.Margin = new Thickness(0, 0, 8, 0);
            // Spinner, shimmer bar, status row, cancel button and links, in that order.
            var loading = V(Layer(new Grid { Width = 72, Height = 72 }, outerRing, innerRing, logo), ShimmerProgressBar, H(PulsingStatusDot, T(SignInStatusLabel, "Waiting for Google sign-in in your browser…", 13)),
                Btn(CancelSignInBtn, "Cancel"), H(Link(LoadingPrivacyLink, "Privacy Policy"), Link(LoadingTermsLink, "Terms of Service")));
            // Every child of the loading panel is centred.
            foreach (FrameworkElement e in loading.Children) e.HorizontalAlignment = HorizontalAlignment.Center;
            var loadingCard = Box(new Border { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, loading);
            // Padding of 32 replaces the 14 that Box set.
            loadingCard.Padding = new Thickness(32);
            BodyLoadingOverlay.Children.Add(loadingCard);
            BodyLoadingOverlay.Visibility = Visibility.Collapsed;
            // The modal overlay starts hidden; its contents are not set here.
            ModalDialogOverlay.Visibility = Visibility.Collapsed;

            // ---- Root: five rows; the three views share row 3; overlays last so they draw on top ----
            foreach (var h in new[] { GridLength.Auto, GridLength.Auto, GridLength.Auto, new GridLength(1, GridUnitType.Star), GridLength.Auto })
                RootWindowGrid.RowDefinitions.Add(new RowDefinition { Height = h });
            // Sets the row and span, then adds the element to the root grid. Later additions draw
            // above earlier ones in the same rows.
            void Place(UIElement e, int row, int span = 1) { Grid.SetRow(e, row); Grid.SetRowSpan(e, span); RootWindowGrid.Children.Add(e); }
            Place(AppHeaderBorder, 0);
            Place(StickyNavBar, 1);
            Place(TopSubHeaderToolbar, 2);
            // The toolbar overlay is added after the toolbar in the same row, so it draws above
            // it.
            Place(TopSubHeaderOverlay, 2);
            // The landing, scanning and dashboard views all share row 3; visibility decides which
            // one shows.
            Place(LandingGrid, 3);
            Place(ScanningGrid, 3);
            Place(DashboardScrollViewer, 3);
            Place(AppFooterBorder, 4);
            // A Popup takes no layout space in its row; its card is drawn in a separate popup
            // window.
            Place(ProfileDropdownPopup, 0);
            // The sign-in overlay spans rows 1 to 4, leaving the header row uncovered, so the
            // window buttons stay reachable while it shows.
            Place(BodyLoadingOverlay, 1, 4);
            // Added last and spanning all five rows, the modal overlay draws above everything
            // else, the header included.
            Place(ModalDialogOverlay, 0, 5);
            RootWindowBorder.Child = RootWindowGrid;
            // A 1-pixel outer border with corner radius 10 frames the borderless window.
            RootWindowBorder.BorderThickness = new Thickness(1); RootWindowBorder.CornerRadius = new CornerRadius(10);
            Themed(RootWindowBorder, Border.BorderBrushProperty, "ThemeCardBorderBrush");
            // Content is set only after the whole tree is built.
            Content = RootWindowBorder;
        }
    }
}
