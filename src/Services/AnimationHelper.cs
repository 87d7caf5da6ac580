/*
 * Drives the WPF motion and theme styling for cards, issue cards, chips, table rows, score dials,
 * radar and pie charts, keyword bars and progress bars. The four hover helpers give each element
 * its own brushes, drop shadow and translate, held in a per-element state object. Mouse-enter and
 * mouse-leave handlers animate those objects, and an apply-theme step snaps them to the current
 * theme's colours with no transition. The state objects live in ConditionalWeakTables keyed by the
 * element. Weak-reference lists, all guarded by one lock, let RefreshAllThemeAwareElements reach
 * every live attached element when ThemeManager raises ThemeChanged. The chart, entrance and
 * progress helpers keep no state: each call builds new transforms, animations or timers and starts
 * them at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace Ultimate_SEO_Checker.Services
{
    /// <summary>
    /// All members are static, so the state tables and tracking lists are shared across the whole
    /// process. The brushes, effects and transforms used here belong to the thread that created
    /// them, so callers must be on the UI thread. Only RefreshAllThemeAwareElements switches
    /// threads by itself.
    /// </summary>
    public static class AnimationHelper
    {
        /// <summary>
        /// A shared cubic ease-out that starts fast and slows into the target value. It is the
        /// default for AnimateDouble, and every hover and leave transition in this class uses it.
        /// </summary>
        public static readonly IEasingFunction DefaultCubicEase = new CubicEase { EasingMode = EasingMode.EaseOut };
        /// <summary>
        /// A back ease with a small amplitude overshoots past the target and then settles, which
        /// gives chart shapes a slight bounce. It is used only by the radar and pie entrances and
        /// the radar dot hover.
        /// </summary>
        private static readonly IEasingFunction BackOutEase = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.35 };

        /// <summary>
        /// Holds the hover state of each card only as long as the card itself is alive. A card's
        /// presence here also marks it as already attached, so a repeat AttachCardHover skips
        /// wiring handlers again.
        /// </summary>
        private static readonly ConditionalWeakTable<Border, CardHoverState> _cardStates = new();
        /// <summary>
        /// Holds weak references to every attached card, so a theme refresh can reach the cards
        /// without keeping them alive. The next three lists do the same for issue cards, chips and
        /// table rows. All four are read and written only under _trackingLock.
        /// </summary>
        private static readonly List<WeakReference<Border>> _allAttachedCards = new();
        private static readonly List<WeakReference<Border>> _allAttachedIssueCards = new();
        private static readonly List<WeakReference<Border>> _allAttachedChips = new();
        private static readonly List<WeakReference<Border>> _allAttachedTableRows = new();
        /// <summary>
        /// This one lock is shared by the four Track methods and by RefreshAllThemeAwareElements.
        /// </summary>
        private static readonly object _trackingLock = new();
        /// <summary>
        /// Each per-kind table gets an entry only on the first attach of an element. The theme pass
        /// consults these tables.
        /// </summary>
        private static readonly ConditionalWeakTable<Border, IssueCardState> _issueCardStates = new();
        private static readonly ConditionalWeakTable<Border, ChipHoverState> _chipStates = new();
        private static readonly ConditionalWeakTable<Border, TableRowHoverState> _tableRowStates = new();

        /// <summary>
        /// Starts a DoubleAnimation on any dependency property. No From is set, so the animation
        /// starts at the property's current effective value and a new call retargets a running one
        /// smoothly. For example, calling with toValue 1 while opacity is at 0.4 mid-fade continues
        /// on from 0.4. The animation keeps holding toValue after it ends, so later plain
        /// assignments to the property do not show until the animation is removed.
        /// </summary>
        public static void AnimateDouble(
            UIElement target,
            DependencyProperty property,
            double toValue,
            double durationSeconds = 0.3,
            double delaySeconds = 0.0,
            IEasingFunction? easing = null,
            EventHandler? completed = null)
        {
            var animation = new DoubleAnimation
            {
                To = toValue,
                Duration = TimeSpan.FromSeconds(durationSeconds),
                EasingFunction = easing ?? DefaultCubicEase
            };
            // A zero or negative delay starts the animation at once, because BeginTime keeps its
            // default.
            if (delaySeconds > 0)
            {
                animation.BeginTime = TimeSpan.FromSeconds(delaySeconds);
            }
            // The handler is attached before BeginAnimation, so it is in place when the animation
            // clock is created.
            if (completed != null)
            {
                animation.Completed += completed;
            }
            target.BeginAnimation(property, animation);
        }

        /// <summary>
        /// Always restarts from empty, because both the base value and the animation's From are 0.
        /// During a delay the bar therefore shows 0 rather than its old value. For example,
        /// targetValue 72 with a 0.2 s delay shows 0 for 0.2 s, then eases up to 72 over 0.85 s.
        /// </summary>
        public static void AnimateProgressBar(ProgressBar bar, double targetValue, double durationSeconds = 0.85, double delaySeconds = 0.0)
        {
            bar.Value = 0;
            var animation = new DoubleAnimation
            {
                From = 0,
                To = targetValue,
                Duration = TimeSpan.FromSeconds(durationSeconds),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            if (delaySeconds > 0)
            {
                animation.BeginTime = TimeSpan.FromSeconds(delaySeconds);
            }
            bar.BeginAnimation(ProgressBar.ValueProperty, animation);
        }

        /// <summary>
        /// Runs once, on first use of the class, so a single subscription carries every later theme
        /// change to the tracked elements.
        /// </summary>
        static AnimationHelper()
        {
            try
            {
                // The dark flag from ThemeChanged is forwarded unchanged.
                // RefreshAllThemeAwareElements moves itself onto the UI thread if the event is
                // raised on another thread.
                ThemeManager.Instance.ThemeChanged += (sender, isDark) => 
                {
                    RefreshAllThemeAwareElements(isDark);
                };
            }
            catch { }
        }

        /// <summary>
        /// Adds a card to the weak list unless a live entry for the same instance is already there.
        /// Dead entries are pruned only once the list passes 120 entries, which limits the cost of
        /// the linear duplicate scan that follows. Matching is by reference, so two distinct
        /// Borders never count as duplicates.
        /// </summary>
        private static void TrackCard(Border card)
        {
            lock (_trackingLock)
            {
                if (_allAttachedCards.Count > 120)
                {
                    // Drops the entries whose card has already been collected.
                    _allAttachedCards.RemoveAll(wr => !wr.TryGetTarget(out _));
                }
                bool exists = false;
                for (int i = 0; i < _allAttachedCards.Count; i++)
                {
                    if (_allAttachedCards[i].TryGetTarget(out var target) && target == card)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    _allAttachedCards.Add(new WeakReference<Border>(card));
                }
            }
        }

        /// <summary>
        /// Works out a card's resting colours and shadow for one theme. The background uses the
        /// theme's own hex if set, else a fixed default per theme. In dark theme the border tries
        /// the dark hex, then the shared NormalBorderHex, then the dark default. In light theme it
        /// tries the light hex, then NormalBorderHex, then the light default. The shadow values are
        /// constants per theme. ColorConverter throws on a string it cannot parse, so every stored
        /// hex must be a valid colour.
        /// </summary>
        private static (Color bg, Color border, Color shadow, double blur, double depth, double opacity) GetNormalVisuals(CardHoverState state, bool isDark)
        {
            Color normalBg;
            if (isDark)
            {
                normalBg = !string.IsNullOrEmpty(state.NormalBgDarkHex)
                    ? (Color)ColorConverter.ConvertFromString(state.NormalBgDarkHex)
                    : (Color)ColorConverter.ConvertFromString("#071a35");
            }
            else
            {
                normalBg = !string.IsNullOrEmpty(state.NormalBgLightHex)
                    ? (Color)ColorConverter.ConvertFromString(state.NormalBgLightHex)
                    : (Color)ColorConverter.ConvertFromString("#ffffff");
            }

            Color normalBorder;
            if (isDark)
            {
                if (!string.IsNullOrEmpty(state.NormalBorderDarkHex))
                    normalBorder = (Color)ColorConverter.ConvertFromString(state.NormalBorderDarkHex);
                else if (!string.IsNullOrEmpty(state.NormalBorderHex))
                    normalBorder = (Color)ColorConverter.ConvertFromString(state.NormalBorderHex);
                else
                    normalBorder = (Color)ColorConverter.ConvertFromString("#163761");
            }
            else
            {
                if (!string.IsNullOrEmpty(state.NormalBorderLightHex))
                    normalBorder = (Color)ColorConverter.ConvertFromString(state.NormalBorderLightHex);
                else if (!string.IsNullOrEmpty(state.NormalBorderHex))
                {
                    // If the shared border equals the dark default #163761, it is mapped to the
                    // light default #e2e8f0. Any other shared colour is used unchanged in both
                    // themes.
                    string borderHex = state.NormalBorderHex;
                    if (borderHex.Equals("#163761", StringComparison.OrdinalIgnoreCase))
                        borderHex = "#e2e8f0";
                    normalBorder = (Color)ColorConverter.ConvertFromString(borderHex);
                }
                else
                    normalBorder = (Color)ColorConverter.ConvertFromString("#e2e8f0");
            }

            // The dark shadow is black, with a smaller blur and depth but a higher opacity (4,
            // 1.5, 0.14) than the light one (6, 2, 0.08).
            Color normalShadowColor = isDark ? Colors.Black : (Color)ColorConverter.ConvertFromString("#64748b");
            double normalBlur = isDark ? 4 : 6;
            double normalDepth = isDark ? 1.5 : 2;
            double normalOpacity = isDark ? 0.14 : 0.08;

            return (normalBg, normalBorder, normalShadowColor, normalBlur, normalDepth, normalOpacity);
        }

        /// <summary>
        /// Works out a card's hovered look. The hover border is chosen first because both the hover
        /// background and the shadow colour are derived from it. The border tries HoverBorderHex
        /// first, with #38bdf8 mapped to #0284c7 in light theme. In light theme it next tries the
        /// card's NormalBorderLightHex. Last comes the theme's fixed accent.
        /// </summary>
        private static (Color bg, Color border, Color shadow, double blur, double depth, double opacity) GetHoverVisuals(CardHoverState state, bool isDark)
        {
            Color hoverBorder;
            if (!string.IsNullOrEmpty(state.HoverBorderHex))
            {
                string raw = state.HoverBorderHex;
                if (!isDark && raw.Equals("#38bdf8", StringComparison.OrdinalIgnoreCase))
                    raw = "#0284c7";
                hoverBorder = (Color)ColorConverter.ConvertFromString(raw);
            }
            else
            {
                if (!isDark && !string.IsNullOrEmpty(state.NormalBorderLightHex))
                    hoverBorder = (Color)ColorConverter.ConvertFromString(state.NormalBorderLightHex);
                else
                    hoverBorder = isDark ? (Color)ColorConverter.ConvertFromString("#38bdf8") : (Color)ColorConverter.ConvertFromString("#0284c7");
            }

            // The hover background is the resting background blended toward the hover border. In
            // dark theme it takes 88% base plus 12% border, then adds 6, 8 and 14 to R, G and B.
            // In light theme it takes 96% base plus 4% border and adds nothing.
            Color hoverBg;
            if (isDark)
            {
                Color baseDark = !string.IsNullOrEmpty(state.NormalBgDarkHex)
                    ? (Color)ColorConverter.ConvertFromString(state.NormalBgDarkHex)
                    : (Color)ColorConverter.ConvertFromString("#071a35");
                // The (int) cast truncates before the lift is added, and Clamp keeps the channel
                // inside a byte. For example, dark base R 100 with border R 200 gives (int)(88 +
                // 24) + 6 = 118. Base B 250 with border B 250 gives 250 + 14 = 264, which is
                // clamped to 255.
                byte r = (byte)Math.Clamp((int)((baseDark.R * 0.88) + (hoverBorder.R * 0.12)) + 6, 0, 255);
                byte g = (byte)Math.Clamp((int)((baseDark.G * 0.88) + (hoverBorder.G * 0.12)) + 8, 0, 255);
                byte b = (byte)Math.Clamp((int)((baseDark.B * 0.88) + (hoverBorder.B * 0.12)) + 14, 0, 255);
                hoverBg = Color.FromArgb(255, r, g, b);
            }
            else
            {
                Color baseLight = !string.IsNullOrEmpty(state.NormalBgLightHex)
                    ? (Color)ColorConverter.ConvertFromString(state.NormalBgLightHex)
                    : (Color)ColorConverter.ConvertFromString("#ffffff");
                // An example of the light blend: base 255 with border 10 gives (int)(244.8 + 0.4)
                // = 245, a faint tint of the border.
                byte r = (byte)Math.Clamp((int)((baseLight.R * 0.96) + (hoverBorder.R * 0.04)), 0, 255);
                byte g = (byte)Math.Clamp((int)((baseLight.G * 0.96) + (hoverBorder.G * 0.04)), 0, 255);
                byte b = (byte)Math.Clamp((int)((baseLight.B * 0.96) + (hoverBorder.B * 0.04)), 0, 255);
                hoverBg = Color.FromArgb(255, r, g, b);
            }

            // The shadow takes the border colour, so the hover glow matches the outline. It is
            // larger and stronger than the resting shadow.
            Color hoverShadow = hoverBorder;
            double hoverBlur = isDark ? 18 : 15;
            double hoverDepth = isDark ? 3 : 2.5;
            double hoverOpacity = isDark ? 0.38 : 0.22;

            return (hoverBg, hoverBorder, hoverShadow, hoverBlur, hoverDepth, hoverOpacity);
        }

        /// <summary>
        /// Snaps a card to its current hovered or resting look with no transition. Every animated
        /// property is released first. While an animation still holds a property, assigning the
        /// base value has no visible effect, so without these calls a finished hover or leave
        /// animation would hide the new colours. It is called on attach, on re-attach, on border
        /// colour updates and on theme changes, and it cuts short any transition that is still
        /// running.
        /// </summary>
        private static void ApplyCardTheme(Border card, CardHoverState state, bool isDark)
        {
            state.Translate.BeginAnimation(TranslateTransform.YProperty, null);
            state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
            state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.ShadowDepthProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, null);

            // The mouse handlers keep IsHovered up to date. A theme change while the pointer is
            // over a card therefore lands straight on the hover look instead of dropping the card
            // back to rest.
            if (state.IsHovered)
            {
                var (bg, border, shadow, blur, depth, opacity) = GetHoverVisuals(state, isDark);
                state.Translate.Y = state.LiftY;
                state.BgBrush.Color = bg;
                state.BorderBrush.Color = border;
                state.Shadow.Color = shadow;
                state.Shadow.BlurRadius = blur;
                state.Shadow.ShadowDepth = depth;
                state.Shadow.Opacity = opacity;
            }
            else
            {
                var (bg, border, shadow, blur, depth, opacity) = GetNormalVisuals(state, isDark);
                state.Translate.Y = 0;
                state.BgBrush.Color = bg;
                state.BorderBrush.Color = border;
                state.Shadow.Color = shadow;
                state.Shadow.BlurRadius = blur;
                state.Shadow.ShadowDepth = depth;
                state.Shadow.Opacity = opacity;
            }
        }

        /// <summary>
        /// Sets one border colour for a card in both themes. A card with no state just gets a new
        /// plain brush. For an attached card, all three normal border slots take colorHex. The
        /// hover border takes hoverColorHex, or falls back to colorHex. The theme is then
        /// re-applied, so the change shows at once. A null card or a blank colour does nothing, and
        /// an unparsable colour throws.
        /// </summary>
        public static void UpdateCardBorderColor(Border card, string colorHex, string? hoverColorHex = null)
        {
            if (card == null || string.IsNullOrWhiteSpace(colorHex)) return;
            var normalBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorHex));
            // An attached card gets its tracked state brush back, so hover and theme changes keep
            // reaching the visible border.
            card.BorderBrush = normalBrush;
            if (_cardStates.TryGetValue(card, out var state))
            {
                card.BorderBrush = state.BorderBrush;
                // All three slots are written because GetNormalVisuals checks the theme-specific
                // slots before NormalBorderHex. Setting only the shared slot would leave an
                // earlier dark or light value in force.
                state.NormalBorderHex = colorHex;
                state.NormalBorderDarkHex = colorHex;
                state.NormalBorderLightHex = colorHex;
                if (!string.IsNullOrEmpty(hoverColorHex))
                    state.HoverBorderHex = hoverColorHex;
                else
                    state.HoverBorderHex = colorHex;
                ApplyCardTheme(card, state, ThemeManager.Instance.IsDarkTheme);
            }
        }

        /// <summary>
        /// Makes a Border into a hover card. On the first call it adopts border and background
        /// colours from the card when none are given, and builds state with its own brushes, shadow
        /// and translate. It then wires the enter and leave handlers and starts tracking the card.
        /// A later call on the same card only updates the non-null colour arguments and LiftY, then
        /// re-applies the theme, so handlers never stack. The handlers read the state fields on
        /// each event, so these updates take effect on the next hover.
        /// </summary>
        public static void AttachCardHover(Border card, double liftY = -3, double hoverScale = 1.0, string? hoverBorderHex = null, string? normalBorderHex = null, string? normalBgDarkHex = null, string? normalBgLightHex = null, string? normalBorderDarkHex = null, string? normalBorderLightHex = null)
        {
            if (card == null) return;
            // Pixel snapping, layout rounding and display-mode ClearType text keep the text sharp
            // while the card sits at a whole-pixel offset.
            card.SnapsToDevicePixels = true;
            card.UseLayoutRounding = true;
            RenderOptions.SetClearTypeHint(card, ClearTypeHint.Enabled);
            TextOptions.SetTextFormattingMode(card, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(card, TextRenderingMode.ClearType);
            card.Cursor = System.Windows.Input.Cursors.Hand;
            card.RenderTransformOrigin = new Point(0.5, 0.5);
            // The lift is rounded to whole pixels, but a nonzero lift never rounds down to zero.
            // For example, -3 stays -3. -0.4 rounds to -0, which equals 0, so it becomes -1. 0.5
            // rounds to 0 under banker's rounding and becomes 1. -2.5 rounds to -2.
            double snappedLiftY = Math.Round(liftY);
            if (snappedLiftY == 0 && liftY != 0)
                snappedLiftY = liftY < 0 ? -1 : 1;

            // Without explicit border colours, the card's current XAML border is adopted as a
            // fixed colour for both themes. An attached card shows its state's brushes in the
            // current theme, so nothing is adopted from it.
            if (string.IsNullOrEmpty(normalBorderLightHex) && string.IsNullOrEmpty(normalBorderHex) && !_cardStates.TryGetValue(card, out _))
            {
                // Only a visible solid brush is adopted. A fully opaque colour becomes #RRGGBB and
                // any other becomes #AARRGGBB. The light and dark default borders are not adopted,
                // so cards drawn with the defaults keep switching with the theme. An adopted
                // border goes into both the light slot and the shared slot, so dark theme uses it
                // too unless a dark border was given.
                if (card.BorderBrush is SolidColorBrush sb && sb.Color.A > 0)
                {
                    string hex = sb.Color.A >= 255 ? $"#{sb.Color.R:X2}{sb.Color.G:X2}{sb.Color.B:X2}" : $"#{sb.Color.A:X2}{sb.Color.R:X2}{sb.Color.G:X2}{sb.Color.B:X2}";
                    if (!hex.Equals("#e2e8f0", StringComparison.OrdinalIgnoreCase) &&
                        !hex.Equals("#163761", StringComparison.OrdinalIgnoreCase) &&
                        !hex.Equals("#00000000", StringComparison.OrdinalIgnoreCase))
                    {
                        normalBorderLightHex = hex;
                        normalBorderHex = hex;
                    }
                }
            }

            if (string.IsNullOrEmpty(normalBgLightHex) && !_cardStates.TryGetValue(card, out _))
            {
                // The background is adopted the same way, but only into the light slot, so dark
                // theme still uses NormalBgDarkHex or its default. The two default backgrounds are
                // skipped.
                if (card.Background is SolidColorBrush sb && sb.Color.A > 0)
                {
                    string hex = sb.Color.A >= 255 ? $"#{sb.Color.R:X2}{sb.Color.G:X2}{sb.Color.B:X2}" : $"#{sb.Color.A:X2}{sb.Color.R:X2}{sb.Color.G:X2}{sb.Color.B:X2}";
                    if (!hex.Equals("#ffffff", StringComparison.OrdinalIgnoreCase) &&
                        !hex.Equals("#071a35", StringComparison.OrdinalIgnoreCase) &&
                        !hex.Equals("#00000000", StringComparison.OrdinalIgnoreCase))
                    {
                        normalBgLightHex = hex;
                    }
                }
            }

            // Only non-null arguments overwrite stored values, so a re-attach that leaves out a
            // colour keeps the earlier one. LiftY is always replaced.
            if (_cardStates.TryGetValue(card, out var existing))
            {
                existing.LiftY = snappedLiftY;
                if (hoverBorderHex != null) existing.HoverBorderHex = hoverBorderHex;
                if (normalBorderHex != null) existing.NormalBorderHex = normalBorderHex;
                if (normalBgDarkHex != null) existing.NormalBgDarkHex = normalBgDarkHex;
                if (normalBgLightHex != null) existing.NormalBgLightHex = normalBgLightHex;
                if (normalBorderDarkHex != null) existing.NormalBorderDarkHex = normalBorderDarkHex;
                if (normalBorderLightHex != null) existing.NormalBorderLightHex = normalBorderLightHex;
                ApplyCardTheme(card, existing, ThemeManager.Instance.IsDarkTheme);
                return;
            }

            var state = new CardHoverState
            {
                LiftY = snappedLiftY,
                HoverBorderHex = hoverBorderHex,
                NormalBorderHex = normalBorderHex,
                NormalBgDarkHex = normalBgDarkHex,
                NormalBgLightHex = normalBgLightHex,
                NormalBorderDarkHex = normalBorderDarkHex,
                NormalBorderLightHex = normalBorderLightHex
            };

            // An existing TransformGroup is reused, so transforms set up in XAML are kept; its
            // first translate and scale are taken over, and a translate it lacks is added to it.
            if (card.RenderTransform is TransformGroup tg)
            {
                // Reused transforms keep their place in the group. Whatever offset a reused
                // translate already had is overwritten when ApplyCardTheme sets Y to 0 or to the
                // lift.
                state.Translate = tg.Children.OfType<TranslateTransform>().FirstOrDefault() ?? new TranslateTransform();
                state.Scale = tg.Children.OfType<ScaleTransform>().FirstOrDefault() ?? new ScaleTransform(1, 1);
                if (!tg.Children.Contains(state.Translate)) tg.Children.Add(state.Translate);
            }
            else
            {
                // A fresh group puts the scale first and the translate second, so the lift is
                // applied after any scaling.
                state.Translate = new TranslateTransform();
                state.Scale = new ScaleTransform(1, 1);
                tg = new TransformGroup();
                tg.Children.Add(state.Scale);
                tg.Children.Add(state.Translate);
                card.RenderTransform = tg;
            }
            // The scale is reset to 1 whether it was found in the group or newly created.
            state.Scale.ScaleX = 1.0;
            state.Scale.ScaleY = 1.0;

            // The card's own brushes and effect are replaced by the state's objects, which
            // everything else in this class animates or sets. A later direct assignment to the
            // card's BorderBrush or Background would cut the card off from hover and theme
            // updates.
            card.BorderBrush = state.BorderBrush;
            card.Background = state.BgBrush;
            card.Effect = state.Shadow;

            ApplyCardTheme(card, state, ThemeManager.Instance.IsDarkTheme);

            // Enter animations have no From, so entering partway through a leave transition turns
            // back smoothly from the current values. All seven properties move over 180 ms toward
            // the hover look for the current theme.
            card.MouseEnter += (s, e) =>
            {
                // IsHovered is set before the animations start, so any pending leave Completed
                // handler sees the card as hovered and leaves these animations running.
                state.IsHovered = true;
                bool isDark = ThemeManager.Instance.IsDarkTheme;
                var (hoverBg, hoverBorder, hoverShadowColor, hoverBlur, hoverDepth, hoverOpacity) = GetHoverVisuals(state, isDark);

                state.Translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation
                {
                    To = state.LiftY,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                });

                state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
                {
                    To = hoverBorder,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                });

                state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
                {
                    To = hoverBg,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                });

                state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, new ColorAnimation
                {
                    To = hoverShadowColor,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, new DoubleAnimation
                {
                    To = hoverBlur,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.ShadowDepthProperty, new DoubleAnimation
                {
                    To = hoverDepth,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, new DoubleAnimation
                {
                    To = hoverOpacity,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                });
            };

            // Leave animations run for 200 ms toward the resting look for the current theme. Each
            // Completed handler releases its animation and writes the final value as the base
            // value, but only if the pointer has not come back. Later direct assignments, as in
            // ApplyCardTheme, are then not hidden by a held animation.
            card.MouseLeave += (s, e) =>
            {
                state.IsHovered = false;
                bool isDark = ThemeManager.Instance.IsDarkTheme;
                var (normalBg, normalBorder, normalShadowColor, normalBlur, normalDepth, normalOpacity) = GetNormalVisuals(state, isDark);

                var translateAnim = new DoubleAnimation
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = DefaultCubicEase
                };
                translateAnim.Completed += (s2, e2) =>
                {
                    // This step is skipped when the hover came back before the leave finished, so
                    // the running enter animation is not cancelled.
                    if (!state.IsHovered)
                    {
                        state.Translate.BeginAnimation(TranslateTransform.YProperty, null);
                        state.Translate.Y = 0;
                    }
                };
                state.Translate.BeginAnimation(TranslateTransform.YProperty, translateAnim);

                var borderAnim = new ColorAnimation
                {
                    To = normalBorder,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = DefaultCubicEase
                };
                borderAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                        state.BorderBrush.Color = normalBorder;
                    }
                };
                state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, borderAnim);

                var bgAnim = new ColorAnimation
                {
                    To = normalBg,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = DefaultCubicEase
                };
                bgAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                        state.BgBrush.Color = normalBg;
                    }
                };
                state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, bgAnim);

                var shadowColorAnim = new ColorAnimation
                {
                    To = normalShadowColor,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = DefaultCubicEase
                };
                shadowColorAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, null);
                        state.Shadow.Color = normalShadowColor;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, shadowColorAnim);

                var blurAnim = new DoubleAnimation
                {
                    To = normalBlur,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = DefaultCubicEase
                };
                blurAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
                        state.Shadow.BlurRadius = normalBlur;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, blurAnim);

                var depthAnim = new DoubleAnimation
                {
                    To = normalDepth,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = DefaultCubicEase
                };
                depthAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.ShadowDepthProperty, null);
                        state.Shadow.ShadowDepth = normalDepth;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.ShadowDepthProperty, depthAnim);

                var opacityAnim = new DoubleAnimation
                {
                    To = normalOpacity,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = DefaultCubicEase
                };
                opacityAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, null);
                        state.Shadow.Opacity = normalOpacity;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, opacityAnim);
            };

            // The card is recorded only after its handlers are wired, and only on the first
            // attach. ConditionalWeakTable.Add throws for a key that is already present, and the
            // early return above keeps that from happening.
            _cardStates.Add(card, state);
            TrackCard(card);
        }

        /// <summary>
        /// Tracks issue cards with the same weak, deduplicated scheme as TrackCard.
        /// </summary>
        private static void TrackIssueCard(Border card)
        {
            lock (_trackingLock)
            {
                if (_allAttachedIssueCards.Count > 120)
                {
                    _allAttachedIssueCards.RemoveAll(wr => !wr.TryGetTarget(out _));
                }
                bool exists = false;
                for (int i = 0; i < _allAttachedIssueCards.Count; i++)
                {
                    if (_allAttachedIssueCards[i].TryGetTarget(out var target) && target == card)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    _allAttachedIssueCards.Add(new WeakReference<Border>(card));
                }
            }
        }

        /// <summary>
        /// Issue-card hover. Unlike AttachCardHover, it replaces the card's RenderTransform with
        /// its own translate, always lifts by 2 px, and uses fixed backgrounds per theme.
        /// isExpandedCheck is evaluated on every enter and leave. While it returns true, only the
        /// lift and shadow animate, and the border and background are left alone. A repeat call
        /// swaps in the new check and colours and re-applies the theme without adding handlers.
        /// </summary>
        public static void AttachIssueCardHover(
            Border card,
            Func<bool> isExpandedCheck,
            string defaultBorderHex,
            string hoverBorderHex = "#38bdf8")
        {
            if (card == null) return;

            card.SnapsToDevicePixels = true;
            card.UseLayoutRounding = true;
            RenderOptions.SetClearTypeHint(card, ClearTypeHint.Enabled);
            TextOptions.SetTextFormattingMode(card, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(card, TextRenderingMode.ClearType);
            card.Cursor = System.Windows.Input.Cursors.Hand;
            card.RenderTransformOrigin = new Point(0.5, 0.5);

            if (_issueCardStates.TryGetValue(card, out var existing))
            {
                existing.IsExpandedCheck = isExpandedCheck;
                existing.DefaultBorderHex = defaultBorderHex;
                existing.HoverBorderHex = hoverBorderHex;
                ApplyIssueCardTheme(card, existing, ThemeManager.Instance.IsDarkTheme);
                return;
            }

            var state = new IssueCardState
            {
                IsExpandedCheck = isExpandedCheck,
                DefaultBorderHex = defaultBorderHex,
                HoverBorderHex = hoverBorderHex
            };

            // Any transform already set on the card is discarded here.
            card.RenderTransform = state.Translate;
            card.BorderBrush = state.BorderBrush;
            card.Background = state.BgBrush;
            card.Effect = state.Shadow;

            ApplyIssueCardTheme(card, state, ThemeManager.Instance.IsDarkTheme);

            card.MouseEnter += (s, e) =>
            {
                state.IsHovered = true;
                bool isDark = ThemeManager.Instance.IsDarkTheme;
                // In light theme only the exact string "#38bdf8" is mapped to "#0284c7". This
                // comparison is ordinal and case-sensitive, unlike the other hex checks in this
                // class.
                Color hoverBorder = (Color)ColorConverter.ConvertFromString(isDark ? state.HoverBorderHex : (state.HoverBorderHex == "#38bdf8" ? "#0284c7" : state.HoverBorderHex));
                // Hover backgrounds are fixed per theme and are not derived from the border
                // colours.
                Color hoverBg = isDark ? (Color)ColorConverter.ConvertFromString("#0d2752") : (Color)ColorConverter.ConvertFromString("#f8fafc");

                state.Translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation
                {
                    To = -2,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });

                state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, new ColorAnimation
                {
                    To = hoverBorder,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, new DoubleAnimation
                {
                    To = 14,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, new DoubleAnimation
                {
                    To = isDark ? 0.3 : 0.18,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });

                // An expanded card keeps its current border and background while hovered.
                if (!state.IsExpandedCheck())
                {
                    state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
                    {
                        To = hoverBorder,
                        Duration = TimeSpan.FromMilliseconds(160),
                        EasingFunction = DefaultCubicEase
                    });

                    state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
                    {
                        To = hoverBg,
                        Duration = TimeSpan.FromMilliseconds(160),
                        EasingFunction = DefaultCubicEase
                    });
                }
            };

            // Leave mirrors enter over 180 ms. Resting colours are worked out again for the
            // current theme, with the dark default border mapped to the light default in light
            // theme. Each Completed handler pins its final value as the base value, but only if
            // the hover has not returned.
            card.MouseLeave += (s, e) =>
            {
                state.IsHovered = false;
                bool isDark = ThemeManager.Instance.IsDarkTheme;
                var normalBorderColor = isDark
                    ? (Color)ColorConverter.ConvertFromString(state.DefaultBorderHex)
                    : (Color)ColorConverter.ConvertFromString(state.DefaultBorderHex.Equals("#163761", StringComparison.OrdinalIgnoreCase) ? "#e2e8f0" : state.DefaultBorderHex);
                var normalBgColor = isDark ? (Color)ColorConverter.ConvertFromString("#071a35") : (Color)ColorConverter.ConvertFromString("#ffffff");
                var normalShadowColor = isDark ? Colors.Black : (Color)ColorConverter.ConvertFromString("#64748b");

                var translateAnim = new DoubleAnimation
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                translateAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Translate.BeginAnimation(TranslateTransform.YProperty, null);
                        state.Translate.Y = 0;
                    }
                };
                state.Translate.BeginAnimation(TranslateTransform.YProperty, translateAnim);

                var shadowColorAnim = new ColorAnimation
                {
                    To = normalShadowColor,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                shadowColorAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, null);
                        state.Shadow.Color = normalShadowColor;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, shadowColorAnim);

                // The blur of 3 and the opacity values match the resting values that
                // ApplyIssueCardTheme sets.
                var blurAnim = new DoubleAnimation
                {
                    To = 3,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                blurAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
                        state.Shadow.BlurRadius = 3;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, blurAnim);

                var opacityAnim = new DoubleAnimation
                {
                    To = isDark ? 0.1 : 0.06,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                opacityAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, null);
                        state.Shadow.Opacity = isDark ? 0.1 : 0.06;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, opacityAnim);

                // The expanded check runs again at leave time, so a card that expanded while
                // hovered keeps its border and background.
                if (!state.IsExpandedCheck())
                {
                    var borderAnim = new ColorAnimation
                    {
                        To = normalBorderColor,
                        Duration = TimeSpan.FromMilliseconds(180),
                        EasingFunction = DefaultCubicEase
                    };
                    borderAnim.Completed += (s2, e2) =>
                    {
                        if (!state.IsHovered)
                        {
                            state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                            state.BorderBrush.Color = normalBorderColor;
                        }
                    };
                    state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, borderAnim);

                    var bgAnim = new ColorAnimation
                    {
                        To = normalBgColor,
                        Duration = TimeSpan.FromMilliseconds(180),
                        EasingFunction = DefaultCubicEase
                    };
                    bgAnim.Completed += (s2, e2) =>
                    {
                        if (!state.IsHovered)
                        {
                            state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                            state.BgBrush.Color = normalBgColor;
                        }
                    };
                    state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, bgAnim);
                }
            };

            _issueCardStates.Add(card, state);
            TrackIssueCard(card);
        }

        /// <summary>
        /// Snaps an issue card to its resting look for the given theme, releasing held animations
        /// first so the assigned values show. Unlike ApplyCardTheme it has no hover branch, so a
        /// theme change during a hover removes the lift and glow until the next enter. For issue
        /// cards, shadow depth is set only here, to 1.
        /// </summary>
        private static void ApplyIssueCardTheme(Border card, IssueCardState state, bool isDark)
        {
            state.Translate.BeginAnimation(TranslateTransform.YProperty, null);
            state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
            state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, null);

            Color normalBorderColor = isDark
                ? (Color)ColorConverter.ConvertFromString(state.DefaultBorderHex)
                : (Color)ColorConverter.ConvertFromString(state.DefaultBorderHex.Equals("#163761", StringComparison.OrdinalIgnoreCase) ? "#e2e8f0" : state.DefaultBorderHex);
            Color normalBgColor = isDark ? (Color)ColorConverter.ConvertFromString("#071a35") : (Color)ColorConverter.ConvertFromString("#ffffff");
            Color normalShadowColor = isDark ? Colors.Black : (Color)ColorConverter.ConvertFromString("#64748b");

            state.Translate.Y = 0;
            state.BorderBrush.Color = normalBorderColor;
            state.BgBrush.Color = normalBgColor;
            state.Shadow.Color = normalShadowColor;
            state.Shadow.BlurRadius = 3;
            state.Shadow.ShadowDepth = 1;
            state.Shadow.Opacity = isDark ? 0.1 : 0.06;
        }

        /// <summary>
        /// Fades an element in while sliding it up by fromY pixels. Opacity is set to 0 at once, so
        /// with a delay the element stays hidden until its animations begin. An existing
        /// TranslateTransform is reused, either the RenderTransform itself or the first translate
        /// inside a TransformGroup. Otherwise a new translate is added to the group, or becomes the
        /// RenderTransform and replaces any other single transform there.
        /// </summary>
        public static void AnimateEntranceFadeUp(UIElement element, double delaySeconds = 0.0, double fromY = 14.0, double durationSeconds = 0.4)
        {
            if (element == null) return;
            element.Opacity = 0;

            TranslateTransform translate;
            if (element.RenderTransform is TranslateTransform t)
            {
                translate = t;
            }
            else if (element.RenderTransform is TransformGroup tg && tg.Children.OfType<TranslateTransform>().Any())
            {
                translate = tg.Children.OfType<TranslateTransform>().First();
            }
            else
            {
                translate = new TranslateTransform(0, fromY);
                if (element.RenderTransform is TransformGroup g)
                {
                    g.Children.Add(translate);
                }
                else
                {
                    element.RenderTransform = translate;
                }
            }

            // The base Y is 0, and the animation's From supplies the starting offset. During a
            // delay no animated value applies, so the element sits at its final place but is
            // invisible. For example, with fromY 14 and a 0.1 s delay, the element stays hidden at
            // Y 0 for 0.1 s, then eases from 14 to 0 over 0.4 s.
            translate.Y = 0;

            // The opacity animation has no From, so it starts at the 0 that was just assigned.
            AnimateDouble(element, UIElement.OpacityProperty, 1.0, durationSeconds, delaySeconds, DefaultCubicEase);

            var offsetAnim = new DoubleAnimation
            {
                From = fromY,
                To = 0,
                Duration = TimeSpan.FromSeconds(durationSeconds),
                BeginTime = delaySeconds > 0 ? TimeSpan.FromSeconds(delaySeconds) : null,
                EasingFunction = DefaultCubicEase
            };

            // The animation keeps holding 0 after it ends, and this assignment makes the base
            // value agree with it.
            offsetAnim.Completed += (s, e) =>
            {
                translate.Y = 0;
            };

            translate.BeginAnimation(TranslateTransform.YProperty, offsetAnim);
        }

        /// <summary>
        /// Counts a dial up to targetPct (0–100) over durationSeconds with a cubic ease-out,
        /// redrawing the arc and the number each frame. A zero or negative target returns early with
        /// the arc cleared, so the dial keeps no earlier score's fill.
        /// </summary>
        public static void AnimateDialArc(
            System.Windows.Shapes.Path arcPath,
            TextBlock? scoreText,
            double targetPct,
            string colorHex,
            double r,
            double cx,
            double cy,
            double durationSeconds = 0.95,
            double delaySeconds = 0.0)
        {
            if (arcPath == null) return;
            if (targetPct <= 0) { arcPath.Data = null; return; }

            arcPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorHex));
            // If the path already has a DropShadowEffect, its glow takes a colour from
            // ScoreColorHelper for the target score. No effect is created when there isn't one.
            if (arcPath.Effect is DropShadowEffect ds)
            {
                ds.Color = ScoreColorHelper.GetScoreLightColor(targetPct);
            }

            // Timing runs on UTC wall-clock time, not on the animation system. The delay is simply
            // a stretch of ticks that return early until startTime has passed.
            DateTime startTime = DateTime.UtcNow.AddSeconds(delaySeconds);
            // A 16 ms interval asks for about 60 redraws a second. DispatcherTimer ticks on the
            // dispatcher thread, so the tick handler can update the path and the text directly.
            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(16)
            };
            timer.Tick += (s, e) =>
            {
                var now = DateTime.UtcNow;
                if (now < startTime) return;

                double elapsed = (now - startTime).TotalSeconds;
                double progress = elapsed / durationSeconds;
                // When progress reaches 1, it is clamped and the timer stops on the same tick. The
                // last frame therefore draws exactly targetPct.
                if (progress >= 1.0)
                {
                    progress = 1.0;
                    timer.Stop();
                }

                // Cubic ease-out applied by hand. For example, progress 0.5 gives 1 − 0.5³ =
                // 0.875, so a target of 80 shows 70 at the halfway point.
                double easedProgress = 1.0 - Math.Pow(1.0 - progress, 3.0);
                double currentPct = targetPct * easedProgress;

                if (scoreText != null)
                {
                    // The count is rounded to a whole number. Math.Round uses banker's rounding,
                    // so 70.5 shows 70 and 71.5 shows 72.
                    int displayVal = (int)Math.Round(currentPct);
                    scoreText.Text = displayVal.ToString();
                }

                DrawArcGeometry(arcPath, currentPct, r, cx, cy);
            };
            timer.Start();
        }

        /// <summary>
        /// Draws an open clockwise arc on a circle of radius r centred at (cx, cy), starting from
        /// the top. A percentage of 0 or less clears the path instead.
        /// </summary>
        private static void DrawArcGeometry(System.Windows.Shapes.Path arcPath, double percentage, double r, double cx, double cy)
        {
            if (percentage <= 0)
            {
                arcPath.Data = null;
                return;
            }

            // Clamping to 99.99 keeps the end point apart from the start at 100%, because an arc
            // whose end equals its start draws nothing. The 0.1 floor keeps a very small score
            // visible as a sliver.
            double p = Math.Clamp(percentage, 0.1, 99.99);
            double deg = (p / 100.0) * 360.0;
            // Subtracting 90 degrees moves angle zero from the right-hand side to the top, where
            // the start point is. For example, 75% gives deg 270 and an angle of 180°, so the end
            // is (cx − r, cy). Since deg > 180, the large arc is drawn, covering three quarters
            // clockwise from the top.
            double angleRad = (deg - 90) * (Math.PI / 180.0);

            var start = new Point(cx, cy - r);
            var end = new Point(cx + r * Math.Cos(angleRad), cy + r * Math.Sin(angleRad));
            // Without this flag, sweeps past half a circle would take the shorter of the two arcs
            // between the same two points.
            bool isLargeArc = deg > 180;

            var figure = new PathFigure { StartPoint = start, IsClosed = false };
            figure.Segments.Add(new ArcSegment
            {
                Point = end,
                Size = new Size(r, r),
                IsLargeArc = isLargeArc,
                SweepDirection = SweepDirection.Clockwise
            });

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            arcPath.Data = geometry;
        }

        /// <summary>
        /// Grows a radar chart's data polygon from 15% to full size around the chart centre while
        /// fading it in. It then pops each dot in with a staggered delay and gives each dot a hover
        /// enlarge. The polygon's and dots' existing RenderTransforms are replaced.
        /// </summary>
        public static void AnimateRadarChart(
            Canvas canvas,
            System.Windows.Shapes.Polygon dataPoly,
            List<System.Windows.Shapes.Ellipse> dots,
            Point center,
            double durationSeconds = 0.75)
        {
            // The ScaleTransform's own centre is given in the polygon's coordinate space as the
            // chart centre. An origin of 0,0 keeps RenderTransformOrigin from adding a second
            // offset.
            dataPoly.RenderTransformOrigin = new Point(0, 0);
            var scale = new ScaleTransform(0.15, 0.15, center.X, center.Y);
            dataPoly.RenderTransform = scale;
            dataPoly.Opacity = 0;

            scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation
            {
                From = 0.15,
                To = 1.0,
                Duration = TimeSpan.FromSeconds(durationSeconds),
                EasingFunction = BackOutEase
            });
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
            {
                From = 0.15,
                To = 1.0,
                Duration = TimeSpan.FromSeconds(durationSeconds),
                EasingFunction = BackOutEase
            });

            // The fade takes 70% of the grow time, for example 0.525 s out of 0.75 s, so the
            // polygon is fully opaque before the bounce ends.
            AnimateDouble(dataPoly, UIElement.OpacityProperty, 1.0, durationSeconds * 0.7, 0, DefaultCubicEase);

            for (int i = 0; i < dots.Count; i++)
            {
                var dot = dots[i];
                dot.RenderTransformOrigin = new Point(0.5, 0.5);
                var dotScale = new ScaleTransform(0, 0);
                dot.RenderTransform = dotScale;

                // Dots start after 0.2 s and follow each other 50 ms apart, so dot 0 starts at 0.2
                // s and dot 4 at 0.4 s. Each dot grows over 350 ms.
                double delay = 0.2 + (i * 0.05);

                dotScale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation
                {
                    From = 0,
                    To = 1.0,
                    Duration = TimeSpan.FromMilliseconds(350),
                    BeginTime = TimeSpan.FromSeconds(delay),
                    EasingFunction = BackOutEase
                });
                dotScale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
                {
                    From = 0,
                    To = 1.0,
                    Duration = TimeSpan.FromMilliseconds(350),
                    BeginTime = TimeSpan.FromSeconds(delay),
                    EasingFunction = BackOutEase
                });

                // Hover animations have no From, so they take over from whatever scale is current,
                // even partway through the entrance, which they then replace.
                dot.MouseEnter += (s, e) =>
                {
                    // The back ease makes the 1.7 enlarge overshoot slightly before it settles.
                    dotScale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation
                    {
                        To = 1.7,
                        Duration = TimeSpan.FromMilliseconds(180),
                        EasingFunction = BackOutEase
                    });
                    dotScale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
                    {
                        To = 1.7,
                        Duration = TimeSpan.FromMilliseconds(180),
                        EasingFunction = BackOutEase
                    });
                };
                dot.MouseLeave += (s, e) =>
                {
                    dotScale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation
                    {
                        To = 1.0,
                        Duration = TimeSpan.FromMilliseconds(200),
                        EasingFunction = DefaultCubicEase
                    });
                    dotScale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
                    {
                        To = 1.0,
                        Duration = TimeSpan.FromMilliseconds(200),
                        EasingFunction = DefaultCubicEase
                    });
                };
            }
        }

        /// <summary>
        /// Pie entrance. Each slice's RenderTransform is replaced by a new scale-then-translate
        /// group, and the slice starts invisible at 20% scale. It then grows and fades in, with
        /// slices starting 80 ms apart. For example, slice 3 starts at 0.24 s, and its fade lasts
        /// 0.6 × 0.65 = 0.39 s. Hovering scales a slice to 1.06.
        /// </summary>
        public static void AnimatePieChart(
            List<System.Windows.Shapes.Path> slices,
            Point center,
            double durationSeconds = 0.65)
        {
            for (int i = 0; i < slices.Count; i++)
            {
                var slice = slices[i];
                // The scale's centre is given in the slice's coordinates as the shared pie centre,
                // so every slice grows outward from the middle rather than from its own bounds.
                // The 0,0 origin adds no extra offset.
                slice.RenderTransformOrigin = new Point(0, 0);
                var scale = new ScaleTransform(0.2, 0.2, center.X, center.Y);
                var translate = new TranslateTransform(0, 0);
                var tg = new TransformGroup();
                tg.Children.Add(scale);
                tg.Children.Add(translate);
                slice.RenderTransform = tg;
                slice.Opacity = 0;

                double delay = i * 0.08;

                scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation
                {
                    From = 0.2,
                    To = 1.0,
                    Duration = TimeSpan.FromSeconds(durationSeconds),
                    BeginTime = TimeSpan.FromSeconds(delay),
                    EasingFunction = BackOutEase
                });
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
                {
                    From = 0.2,
                    To = 1.0,
                    Duration = TimeSpan.FromSeconds(durationSeconds),
                    BeginTime = TimeSpan.FromSeconds(delay),
                    EasingFunction = BackOutEase
                });

                // The fade uses the same per-slice delay as the scale, so each slice appears as it
                // starts to grow.
                AnimateDouble(slice, UIElement.OpacityProperty, 1.0, durationSeconds * 0.6, delay, DefaultCubicEase);

                slice.Cursor = System.Windows.Input.Cursors.Hand;
                // Hover replaces any unfinished entrance scale and eases from the current value.
                slice.MouseEnter += (s, e) =>
                {
                    scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation
                    {
                        To = 1.06,
                        Duration = TimeSpan.FromMilliseconds(180),
                        EasingFunction = DefaultCubicEase
                    });
                    scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
                    {
                        To = 1.06,
                        Duration = TimeSpan.FromMilliseconds(180),
                        EasingFunction = DefaultCubicEase
                    });
                };
                slice.MouseLeave += (s, e) =>
                {
                    scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation
                    {
                        To = 1.0,
                        Duration = TimeSpan.FromMilliseconds(200),
                        EasingFunction = DefaultCubicEase
                    });
                    scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
                    {
                        To = 1.0,
                        Duration = TimeSpan.FromMilliseconds(200),
                        EasingFunction = DefaultCubicEase
                    });
                };
            }
        }

        /// <summary>
        /// Keyword bar hover. The fill grows 12% taller and the track dims slightly, then both are
        /// restored on leave. Nothing is tracked or themed, and the fill's RenderTransform is
        /// replaced.
        /// </summary>
        public static void AttachKeywordBarHover(Grid rowGrid, Border fillBorder, Border trackBorder)
        {
            if (rowGrid == null || fillBorder == null || trackBorder == null) return;

            rowGrid.Cursor = System.Windows.Input.Cursors.Hand;
            // The origin sits at the left middle, so the Y scale grows evenly up and down from the
            // bar's centre line.
            fillBorder.RenderTransformOrigin = new Point(0, 0.5);

            var scale = new ScaleTransform(1.0, 1.0);
            fillBorder.RenderTransform = scale;

            rowGrid.MouseEnter += (s, e) =>
            {
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
                {
                    To = 1.12,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
                // The track opacity changes instantly, without an animation.
                trackBorder.Opacity = 0.85;
            };

            rowGrid.MouseLeave += (s, e) =>
            {
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation
                {
                    To = 1.0,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = DefaultCubicEase
                });
                trackBorder.Opacity = 1.0;
            };
        }
        /// <summary>
        /// Tracks chips with the same weak, deduplicated scheme as TrackCard.
        /// </summary>
        private static void TrackChip(Border chip)
        {
            lock (_trackingLock)
            {
                if (_allAttachedChips.Count > 120)
                {
                    _allAttachedChips.RemoveAll(wr => !wr.TryGetTarget(out _));
                }
                bool exists = false;
                for (int i = 0; i < _allAttachedChips.Count; i++)
                {
                    if (_allAttachedChips[i].TryGetTarget(out var target) && target == chip)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    _allAttachedChips.Add(new WeakReference<Border>(chip));
                }
            }
        }

        /// <summary>
        /// Snaps a chip to its resting look: a fixed border and background per theme, no lift and
        /// no visible shadow. Chips take no colour arguments, so every chip looks the same at rest.
        /// Held animations are released first so these values show.
        /// </summary>
        private static void ApplyChipTheme(Border chipBorder, ChipHoverState state, bool isDark)
        {
            state.Translate.BeginAnimation(TranslateTransform.YProperty, null);
            state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
            state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, null);

            var normalBorder = (Color)ColorConverter.ConvertFromString(isDark ? "#163761" : "#e2e8f0");
            var normalBg = (Color)ColorConverter.ConvertFromString(isDark ? "#0b1e3b" : "#f8fafc");

            state.Translate.Y = 0;
            state.BorderBrush.Color = normalBorder;
            state.BgBrush.Color = normalBg;
            state.Shadow.BlurRadius = 0;
            state.Shadow.Opacity = 0;
        }

        /// <summary>
        /// Chip hover. It replaces the chip's RenderTransform, brushes and effect with its own. On
        /// enter it lifts the chip 2 px and animates in an accent border, a tinted background and a
        /// glow. A repeat call only re-applies the theme.
        /// </summary>
        public static void AttachChipHover(Border chipBorder)
        {
            if (chipBorder == null) return;

            chipBorder.Cursor = System.Windows.Input.Cursors.Hand;
            chipBorder.SnapsToDevicePixels = true;
            chipBorder.UseLayoutRounding = true;
            RenderOptions.SetClearTypeHint(chipBorder, ClearTypeHint.Enabled);
            TextOptions.SetTextFormattingMode(chipBorder, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(chipBorder, TextRenderingMode.ClearType);
            chipBorder.RenderTransformOrigin = new Point(0.5, 0.5);

            if (_chipStates.TryGetValue(chipBorder, out var existing))
            {
                ApplyChipTheme(chipBorder, existing, ThemeManager.Instance.IsDarkTheme);
                return;
            }

            var state = new ChipHoverState();
            chipBorder.RenderTransform = state.Translate;
            chipBorder.BorderBrush = state.BorderBrush;
            chipBorder.Background = state.BgBrush;
            chipBorder.Effect = state.Shadow;

            ApplyChipTheme(chipBorder, state, ThemeManager.Instance.IsDarkTheme);

            chipBorder.MouseEnter += (s, e) =>
            {
                state.IsHovered = true;
                bool isDark = ThemeManager.Instance.IsDarkTheme;
                var hoverBorder = (Color)ColorConverter.ConvertFromString(isDark ? "#38bdf8" : "#0284c7");
                // The hover backgrounds are given as byte values rather than hex strings. They are
                // fixed per theme and are not derived from the resting colours.
                var hoverBg = isDark ? Color.FromArgb(255, 17, 36, 68) : Color.FromArgb(255, 241, 245, 249);

                state.Translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation
                {
                    To = -2,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });

                state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
                {
                    To = hoverBorder,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });

                state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
                {
                    To = hoverBg,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });

                state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, new ColorAnimation
                {
                    To = hoverBorder,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, new DoubleAnimation
                {
                    To = 10,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, new DoubleAnimation
                {
                    To = isDark ? 0.35 : 0.2,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
            };

            // Leave returns the chip to the same resting values ApplyChipTheme uses, over 180 ms.
            // The Completed handlers pin the base values unless the hover has returned.
            chipBorder.MouseLeave += (s, e) =>
            {
                state.IsHovered = false;
                bool isDark = ThemeManager.Instance.IsDarkTheme;
                var curNormalBorder = (Color)ColorConverter.ConvertFromString(isDark ? "#163761" : "#e2e8f0");
                var curNormalBg = (Color)ColorConverter.ConvertFromString(isDark ? "#0b1e3b" : "#f8fafc");

                var translateAnim = new DoubleAnimation
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                translateAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Translate.BeginAnimation(TranslateTransform.YProperty, null);
                        state.Translate.Y = 0;
                    }
                };
                state.Translate.BeginAnimation(TranslateTransform.YProperty, translateAnim);

                var borderAnim = new ColorAnimation
                {
                    To = curNormalBorder,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                borderAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                        state.BorderBrush.Color = curNormalBorder;
                    }
                };
                state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, borderAnim);

                var bgAnim = new ColorAnimation
                {
                    To = curNormalBg,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                bgAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                        state.BgBrush.Color = curNormalBg;
                    }
                };
                state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, bgAnim);

                var blurAnim = new DoubleAnimation
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                blurAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
                        state.Shadow.BlurRadius = 0;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, blurAnim);

                var opacityAnim = new DoubleAnimation
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                opacityAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, null);
                        state.Shadow.Opacity = 0;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, opacityAnim);
            };

            // The chip is recorded only on its first attach, after wiring, so Add never meets a
            // key that is already present.
            _chipStates.Add(chipBorder, state);
            TrackChip(chipBorder);
        }

        /// <summary>
        /// Tracks table rows with the same weak, deduplicated scheme as TrackCard.
        /// </summary>
        private static void TrackTableRow(Border row)
        {
            lock (_trackingLock)
            {
                if (_allAttachedTableRows.Count > 120)
                {
                    _allAttachedTableRows.RemoveAll(wr => !wr.TryGetTarget(out _));
                }
                bool exists = false;
                for (int i = 0; i < _allAttachedTableRows.Count; i++)
                {
                    if (_allAttachedTableRows[i].TryGetTarget(out var target) && target == row)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    _allAttachedTableRows.Add(new WeakReference<Border>(row));
                }
            }
        }

        /// <summary>
        /// Snaps a row to rest. The row's stored colours are used as given, except that in light
        /// theme the dark defaults map to light ones: background #071a35 to #ffffff, and border
        /// #163761 or #163966 to #e2e8f0. Custom colours stay the same in both themes. The Z-index
        /// is reset, so the row no longer draws above its neighbours.
        /// </summary>
        private static void ApplyTableRowTheme(Border rowBorder, TableRowHoverState state, bool isDark)
        {
            state.Translate.BeginAnimation(TranslateTransform.YProperty, null);
            state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
            state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
            state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, null);

            string themedNormalBg = (!isDark && state.NormalBgHex.Equals("#071a35", StringComparison.OrdinalIgnoreCase)) ? "#ffffff" : state.NormalBgHex;
            string themedNormalBorder = (!isDark && (state.NormalBorderHex.Equals("#163761", StringComparison.OrdinalIgnoreCase) || state.NormalBorderHex.Equals("#163966", StringComparison.OrdinalIgnoreCase))) ? "#e2e8f0" : state.NormalBorderHex;

            var normalBg = (Color)ColorConverter.ConvertFromString(themedNormalBg);
            var normalBorder = (Color)ColorConverter.ConvertFromString(themedNormalBorder);

            Panel.SetZIndex(rowBorder, 0);
            state.Translate.Y = 0;
            state.BgBrush.Color = normalBg;
            state.BorderBrush.Color = normalBorder;
            state.Shadow.BlurRadius = 0;
            state.Shadow.Opacity = 0;
        }

        /// <summary>
        /// Table-row hover. It replaces the row's transform, brushes and effect with its own. On
        /// enter it raises the row, lifts it by the rounded LiftY, and animates the background, the
        /// border and a glow in the border colour over 160 ms. On leave it reverses over 180 ms.
        /// </summary>
        public static void AttachTableRowHover(
            Border rowBorder,
            string normalBgHex = "#071a35",
            string hoverBgHex = "#0d2a52",
            string normalBorderHex = "#163761",
            string hoverBorderHex = "#38bdf8",
            double liftY = -1,
            double hoverScale = 1.0)
        {
            if (rowBorder == null) return;

            rowBorder.Cursor = System.Windows.Input.Cursors.Hand;
            rowBorder.SnapsToDevicePixels = true;
            rowBorder.UseLayoutRounding = true;
            RenderOptions.SetClearTypeHint(rowBorder, ClearTypeHint.Enabled);
            TextOptions.SetTextFormattingMode(rowBorder, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(rowBorder, TextRenderingMode.ClearType);
            rowBorder.RenderTransformOrigin = new Point(0.5, 0.5);

            // Re-attach updates stored values, which the handlers read, and re-applies the theme
            // without adding handlers again.
            if (_tableRowStates.TryGetValue(rowBorder, out var existing))
            {
                existing.NormalBgHex = normalBgHex;
                existing.HoverBgHex = hoverBgHex;
                existing.NormalBorderHex = normalBorderHex;
                existing.HoverBorderHex = hoverBorderHex;
                existing.LiftY = liftY;
                ApplyTableRowTheme(rowBorder, existing, ThemeManager.Instance.IsDarkTheme);
                return;
            }

            var state = new TableRowHoverState
            {
                NormalBgHex = normalBgHex,
                HoverBgHex = hoverBgHex,
                NormalBorderHex = normalBorderHex,
                HoverBorderHex = hoverBorderHex,
                LiftY = liftY
            };

            rowBorder.RenderTransform = state.Translate;
            rowBorder.Background = state.BgBrush;
            rowBorder.BorderBrush = state.BorderBrush;
            rowBorder.Effect = state.Shadow;

            ApplyTableRowTheme(rowBorder, state, ThemeManager.Instance.IsDarkTheme);

            rowBorder.MouseEnter += (s, e) =>
            {
                state.IsHovered = true;
                bool isDark = ThemeManager.Instance.IsDarkTheme;
                // Hover values follow the same light-theme mapping as ApplyTableRowTheme. Either
                // of the two dark hover backgrounds maps to #f1f5f9, and the dark hover border
                // maps to #0284c7.
                string themedHoverBgHex = (!isDark && (state.HoverBgHex.Equals("#0d2a52", StringComparison.OrdinalIgnoreCase) || state.HoverBgHex.Equals("#0c2447", StringComparison.OrdinalIgnoreCase))) ? "#f1f5f9" : state.HoverBgHex;
                string themedHoverBorderHex = (!isDark && state.HoverBorderHex.Equals("#38bdf8", StringComparison.OrdinalIgnoreCase)) ? "#0284c7" : state.HoverBorderHex;

                var hoverBgColor = (Color)ColorConverter.ConvertFromString(themedHoverBgHex);
                var hoverBorderColor = (Color)ColorConverter.ConvertFromString(themedHoverBorderHex);

                // A Z-index of 10 draws the lifted row above sibling rows in the same Panel, so
                // neighbouring rows do not cover its border and glow. It has no effect when the
                // parent is not a Panel.
                Panel.SetZIndex(rowBorder, 10);

                // The lift is rounded to a whole pixel, so -1 stays -1 and -1.5 rounds to -2 under
                // banker's rounding.
                state.Translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation
                {
                    To = Math.Round(state.LiftY),
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });

                state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
                {
                    To = hoverBgColor,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });

                state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
                {
                    To = hoverBorderColor,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });

                state.Shadow.BeginAnimation(DropShadowEffect.ColorProperty, new ColorAnimation
                {
                    To = hoverBorderColor,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, new DoubleAnimation
                {
                    To = 8,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
                state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, new DoubleAnimation
                {
                    To = isDark ? 0.22 : 0.12,
                    Duration = TimeSpan.FromMilliseconds(160),
                    EasingFunction = DefaultCubicEase
                });
            };

            rowBorder.MouseLeave += (s, e) =>
            {
                state.IsHovered = false;
                bool isDark = ThemeManager.Instance.IsDarkTheme;
                string themedNormalBgHex = (!isDark && state.NormalBgHex.Equals("#071a35", StringComparison.OrdinalIgnoreCase)) ? "#ffffff" : state.NormalBgHex;
                string themedNormalBorderHex = (!isDark && (state.NormalBorderHex.Equals("#163761", StringComparison.OrdinalIgnoreCase) || state.NormalBorderHex.Equals("#163966", StringComparison.OrdinalIgnoreCase))) ? "#e2e8f0" : state.NormalBorderHex;

                var curNormalBgColor = (Color)ColorConverter.ConvertFromString(themedNormalBgHex);
                var curNormalBorderColor = (Color)ColorConverter.ConvertFromString(themedNormalBorderHex);

                // The Z-index drops back at once, while the lift is still easing down.
                Panel.SetZIndex(rowBorder, 0);

                var translateAnim = new DoubleAnimation
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                translateAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Translate.BeginAnimation(TranslateTransform.YProperty, null);
                        state.Translate.Y = 0;
                    }
                };
                state.Translate.BeginAnimation(TranslateTransform.YProperty, translateAnim);

                var bgAnim = new ColorAnimation
                {
                    To = curNormalBgColor,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                bgAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                        state.BgBrush.Color = curNormalBgColor;
                    }
                };
                state.BgBrush.BeginAnimation(SolidColorBrush.ColorProperty, bgAnim);

                var borderAnim = new ColorAnimation
                {
                    To = curNormalBorderColor,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                borderAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                        state.BorderBrush.Color = curNormalBorderColor;
                    }
                };
                state.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, borderAnim);

                var blurAnim = new DoubleAnimation
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                blurAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
                        state.Shadow.BlurRadius = 0;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, blurAnim);

                var opacityAnim = new DoubleAnimation
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = DefaultCubicEase
                };
                opacityAnim.Completed += (s2, e2) =>
                {
                    if (!state.IsHovered)
                    {
                        state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, null);
                        state.Shadow.Opacity = 0;
                    }
                };
                state.Shadow.BeginAnimation(DropShadowEffect.OpacityProperty, opacityAnim);
            };

            // The row is recorded only on its first attach, so the table Add never meets a key
            // that is already present.
            _tableRowStates.Add(rowBorder, state);
            TrackTableRow(rowBorder);
        }

        /// <summary>
        /// Re-applies theme styling to every live tracked element. Off the UI thread it runs itself
        /// again there through a blocking Invoke, because the brushes and effects belong to that
        /// thread. The lock is held for the whole pass, so the Track methods cannot change the
        /// lists while they are being walked.
        /// </summary>
        public static void RefreshAllThemeAwareElements(bool isDark)
        {
            var app = Application.Current;
            if (app == null) return;

            if (!app.Dispatcher.CheckAccess())
            {
                app.Dispatcher.Invoke(() => RefreshAllThemeAwareElements(isDark));
                return;
            }

            lock (_trackingLock)
            {
                // Each list is walked from the end, so RemoveAt on a collected entry never shifts
                // an unvisited entry into the current index.
                for (int i = _allAttachedCards.Count - 1; i >= 0; i--)
                {
                    if (_allAttachedCards[i].TryGetTarget(out var card))
                    {
                        // A card is tracked only after its state is added, so this lookup is
                        // expected to succeed; if it misses, the card is skipped.
                        if (_cardStates.TryGetValue(card, out var state))
                        {
                            ApplyCardTheme(card, state, isDark);
                        }
                    }
                    else
                    {
                        _allAttachedCards.RemoveAt(i);
                    }
                }

                for (int i = _allAttachedIssueCards.Count - 1; i >= 0; i--)
                {
                    if (_allAttachedIssueCards[i].TryGetTarget(out var card))
                    {
                        if (_issueCardStates.TryGetValue(card, out var state))
                        {
                            ApplyIssueCardTheme(card, state, isDark);
                        }
                    }
                    else
                    {
                        _allAttachedIssueCards.RemoveAt(i);
                    }
                }

                for (int i = _allAttachedChips.Count - 1; i >= 0; i--)
                {
                    if (_allAttachedChips[i].TryGetTarget(out var chip))
                    {
                        if (_chipStates.TryGetValue(chip, out var state))
                        {
                            ApplyChipTheme(chip, state, isDark);
                        }
                    }
                    else
                    {
                        _allAttachedChips.RemoveAt(i);
                    }
                }

                for (int i = _allAttachedTableRows.Count - 1; i >= 0; i--)
                {
                    if (_allAttachedTableRows[i].TryGetTarget(out var row))
                    {
                        if (_tableRowStates.TryGetValue(row, out var state))
                        {
                            ApplyTableRowTheme(row, state, isDark);
                        }
                    }
                    else
                    {
                        _allAttachedTableRows.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Hover state for one card, shared by its handlers, ApplyCardTheme and
        /// UpdateCardBorderColor. A null hex field means fall back to the defaults in
        /// GetNormalVisuals and GetHoverVisuals. Translate and Scale are chosen once during attach;
        /// after that, all of these objects are only changed in place, never replaced.
        /// </summary>
        private class CardHoverState
        {
            /// <summary>
            /// The lift applied while hovered, always a whole number of pixels; negative values
            /// move the card up.
            /// </summary>
            public double LiftY;
            public string? HoverBorderHex;
            public string? NormalBorderHex;
            public string? NormalBgDarkHex;
            public string? NormalBgLightHex;
            public string? NormalBorderDarkHex;
            public string? NormalBorderLightHex;
            /// <summary>
            /// True from enter until leave. The Completed handlers and ApplyCardTheme read it to
            /// decide between the hover and resting looks.
            /// </summary>
            public bool IsHovered;
            public SolidColorBrush BorderBrush = new SolidColorBrush();
            public SolidColorBrush BgBrush = new SolidColorBrush();
            public DropShadowEffect Shadow = new DropShadowEffect();
            public TranslateTransform Translate = new TranslateTransform();
            public ScaleTransform Scale = new ScaleTransform(1, 1);
        }

        /// <summary>
        /// Hover state for one issue card. IsExpandedCheck defaults to never expanded.
        /// DefaultBorderHex is the dark-theme resting border; if it equals the dark default, light
        /// theme maps it to the light default.
        /// </summary>
        private class IssueCardState
        {
            public bool IsHovered;
            public Func<bool> IsExpandedCheck = () => false;
            public string DefaultBorderHex = "#163761";
            public string HoverBorderHex = "#38bdf8";
            public SolidColorBrush BorderBrush = new SolidColorBrush();
            public SolidColorBrush BgBrush = new SolidColorBrush();
            public DropShadowEffect Shadow = new DropShadowEffect();
            public TranslateTransform Translate = new TranslateTransform();
        }

        /// <summary>
        /// Chip state holds only the hover flag and the animated objects, because chip colours are
        /// fixed constants.
        /// </summary>
        private class ChipHoverState
        {
            public bool IsHovered;
            public SolidColorBrush BorderBrush = new SolidColorBrush();
            public SolidColorBrush BgBrush = new SolidColorBrush();
            public DropShadowEffect Shadow = new DropShadowEffect();
            public TranslateTransform Translate = new TranslateTransform();
        }

        /// <summary>
        /// The row state defaults match AttachTableRowHover's parameter defaults. The hex strings
        /// must be non-null, because the theme mapping calls Equals on them.
        /// </summary>
        private class TableRowHoverState
        {
            public bool IsHovered;
            public string NormalBgHex = "#071a35";
            public string HoverBgHex = "#0d2a52";
            public string NormalBorderHex = "#163761";
            public string HoverBorderHex = "#38bdf8";
            public double LiftY = -1.0;
            public SolidColorBrush BgBrush = new SolidColorBrush();
            public SolidColorBrush BorderBrush = new SolidColorBrush();
            public DropShadowEffect Shadow = new DropShadowEffect();
            public TranslateTransform Translate = new TranslateTransform();
        }
    }
}
