/*
 * Declares every control of the main window as a field that gets a fresh default instance, and
 * subscribes the window's event handlers to those controls in InitializeComponent. Field
 * initializers run before any constructor body, so each control already exists when
 * InitializeComponent attaches handlers, and the wiring needs no null checks. Nothing here sets a
 * property or places one element inside another. Many controls share one handler, such as the
 * eleven navigation tabs, the six filter pills and the four privacy links, so any per-control
 * behaviour in those handlers has to come from the sender argument or from shared window state.
 */
using System.IO;
using System.IO.Pipes;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using HtmlAgilityPack;
using Microsoft.Win32;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        // Window chrome and header
        internal Border RootWindowBorder = new Border();
        /// <summary>
        /// WPF controls belong to the thread that creates them. These instances are therefore tied
        /// to whichever thread constructs MainWindow, and they may only be read or changed on that
        /// thread or through its Dispatcher.
        /// </summary>
        internal Grid RootWindowGrid = new Grid();
        /// <summary>
        /// This border gets three mouse handlers, one each for left-button press, move and
        /// left-button release. One drag across the header runs Header_MouseLeftButtonDown, then
        /// Header_MouseMove for each movement, then Header_MouseLeftButtonUp. MouseMove also fires
        /// when no button is held, so that handler runs on plain hovering as well.
        /// </summary>
        internal Border AppHeaderBorder = new Border();
        /// <summary>
        /// BrandPanel listens to MouseDown, which fires for any mouse button and not only the left
        /// one. The cards and text links elsewhere in this window react to the left-button release
        /// instead.
        /// </summary>
        private StackPanel BrandPanel = new StackPanel();
        internal TextBlock HeaderAppNameText = new TextBlock();
        internal Border headerProSuiteBorder = new Border();
        internal TextBlock headerProSuite = new TextBlock();
        internal Button ThemeToggleBtn = new Button();
        internal Viewbox SunIconViewbox = new Viewbox();
        /// <summary>
        /// Path is written out in full because both System.IO and System.Windows.Shapes are
        /// imported. The short name would be ambiguous between System.IO.Path and the Shapes Path
        /// class, and the file would not compile.
        /// </summary>
        internal System.Windows.Shapes.Path ThemeSunIconPath = new System.Windows.Shapes.Path();
        internal Viewbox MoonIconViewbox = new Viewbox();
        internal System.Windows.Shapes.Path ThemeMoonIconPath = new System.Windows.Shapes.Path();
        internal Button ProfileAvatarBtn = new Button();
        internal Viewbox UserAvatarVector = new Viewbox();
        internal System.Windows.Shapes.Path UserProfileIconPath = new System.Windows.Shapes.Path();
        internal TextBlock UserAvatarText = new TextBlock();
        internal Ellipse UserAvatarEllipse = new Ellipse();
        /// <summary>
        /// Unlike the controls around it, ImageBrush is a brush, not an element. It starts with no
        /// ImageSource and paints nothing until an image is assigned and some element uses the
        /// brush, for example as a fill.
        /// </summary>
        internal ImageBrush UserAvatarImageBrush = new ImageBrush();

        // Profile dropdown
        internal System.Windows.Controls.Primitives.Popup ProfileDropdownPopup = new System.Windows.Controls.Primitives.Popup();
        /// <summary>
        /// The dropdown repeats the header's avatar set of vector icon, text, ellipse and image
        /// brush as separate instances. A WPF element can have only one parent, so the header's
        /// avatar elements cannot also be shown inside the popup.
        /// </summary>
        internal Viewbox DropdownAvatarVector = new Viewbox();
        internal System.Windows.Shapes.Path DropdownProfileIconPath = new System.Windows.Shapes.Path();
        internal TextBlock DropdownAvatarText = new TextBlock();
        internal Ellipse DropdownAvatarEllipse = new Ellipse();
        internal ImageBrush DropdownAvatarImageBrush = new ImageBrush();
        internal TextBlock DropdownUserNameText = new TextBlock();
        internal TextBlock DropdownPlanText = new TextBlock();
        internal TextBlock DropdownNameDetail = new TextBlock();
        internal TextBlock DropdownCountryText = new TextBlock();
        internal TextBlock DropdownEmailText = new TextBlock();
        internal TextBlock DropdownMobileText = new TextBlock();
        internal Button DropdownLogoutBtn = new Button();
        /// <summary>
        /// Logout and sign-in each have their own handler here. This sign-in button uses
        /// DropdownSignIn_Click, while the sign-in buttons on the overlays and in the history view
        /// share SignIn_Click.
        /// </summary>
        internal Button DropdownSignInBtn = new Button();
        internal Border DropdownDisclaimerCard = new Border();
        /// <summary>
        /// These links have PrivacyPolicy_Click and TermsOfService_Click attached to the release of
        /// the left button.
        /// </summary>
        private TextBlock DropdownPrivacyLink = new TextBlock();
        private TextBlock DropdownTermsLink = new TextBlock();

        // Window buttons
        internal Button WindowMinimizeBtn = new Button();
        /// <summary>
        /// Minimize, maximize and close each get a separate Click handler, and none of the three
        /// shares its handler with any other control.
        /// </summary>
        internal Button WindowMaximizeBtn = new Button();
        internal TextBlock WindowMaximizeIcon = new TextBlock();
        internal Button WindowCloseBtn = new Button();
        internal TextBlock WindowCloseIcon = new TextBlock();

        // Navigation tabs
        internal Border StickyNavBar = new Border();
        internal StackPanel NavTabsWrapPanel = new StackPanel();
        /// <summary>
        /// All eleven tabs from Overview to History are wired to the single NavTab_Click handler.
        /// Every tab after Overview also has a lock icon, badge border and badge text declared with
        /// it, ten such trios in all. InitializeComponent gives none of those trio fields a handler
        /// of its own.
        /// </summary>
        internal Button NavTabOverview = new Button();
        internal Button NavTabIssues = new Button();
        internal TextBlock LockIconIssues = new TextBlock();
        internal Border BadgeIssuesBorder = new Border();
        internal TextBlock BadgeIssuesText = new TextBlock();
        internal Button NavTabOnPage = new Button();
        internal TextBlock LockIconOnpage = new TextBlock();
        internal Border BadgeOnpageBorder = new Border();
        internal TextBlock BadgeOnpageText = new TextBlock();
        internal Button NavTabKeywords = new Button();
        internal TextBlock LockIconKeywords = new TextBlock();
        internal Border BadgeKeywordsBorder = new Border();
        internal TextBlock BadgeKeywordsText = new TextBlock();
        internal Button NavTabTechnical = new Button();
        internal TextBlock LockIconTechnical = new TextBlock();
        internal Border BadgeTechnicalBorder = new Border();
        internal TextBlock BadgeTechnicalText = new TextBlock();
        internal Button NavTabPerformance = new Button();
        internal TextBlock LockIconPerformance = new TextBlock();
        internal Border BadgePerformanceBorder = new Border();
        internal TextBlock BadgePerformanceText = new TextBlock();
        internal Button NavTabSecurity = new Button();
        internal TextBlock LockIconSecurity = new TextBlock();
        internal Border BadgeSecurityBorder = new Border();
        internal TextBlock BadgeSecurityText = new TextBlock();
        internal Button NavTabMobile = new Button();
        internal TextBlock LockIconMobile = new TextBlock();
        internal Border BadgeMobileBorder = new Border();
        internal TextBlock BadgeMobileText = new TextBlock();
        internal Button NavTabAdvanced = new Button();
        internal TextBlock LockIconAdvanced = new TextBlock();
        internal Border BadgeAdvancedBorder = new Border();
        internal TextBlock BadgeAdvancedText = new TextBlock();
        internal Button NavTabEeat = new Button();
        internal TextBlock LockIconEeat = new TextBlock();
        internal Border BadgeEeatBorder = new Border();
        internal TextBlock BadgeEeatText = new TextBlock();
        internal Button NavTabHistory = new Button();
        internal TextBlock LockIconHistory = new TextBlock();
        internal Border BadgeHistoryBorder = new Border();
        internal TextBlock BadgeHistoryText = new TextBlock();
        internal Border btmActvSts = new Border();

        // Sub-header toolbar
        internal Border TopSubHeaderToolbar = new Border();
        internal Border HeaderSearchContainer = new Border();
        /// <summary>
        /// The header search uses a pair of handlers: HeaderUrlInput_KeyDown for key presses in the
        /// box and HeaderSearchBtn_Click for the button. The landing view has the same arrangement
        /// with LandingUrlInput_KeyDown and LandingAudit_Click.
        /// </summary>
        internal TextBox HeaderUrlInput = new TextBox();
        internal Button HeaderSearchBtn = new Button();
        /// <summary>
        /// These three toolbar buttons are private, so only MainWindow's own code can reach them,
        /// across all of its partial files. The search box and search button beside them are
        /// internal and visible to the whole assembly.
        /// </summary>
        private Button RescanBtn = new Button();
        private Button CopySummaryBtn = new Button();
        private Button ExportJsonBtn = new Button();
        internal Grid TopSubHeaderOverlay = new Grid();
        internal Border TopSubHeaderOverlayBackdrop = new Border();

        // Landing view
        internal Grid LandingGrid = new Grid();
        internal TextBox LandingUrlInput = new TextBox();
        internal Button LandingAuditBtn = new Button();
        internal StackPanel suggestionChipsBtnParent = new StackPanel();
        /// <summary>
        /// All four chips share SuggestionChip_Click. Adding a fifth chip takes both a field here
        /// and its own subscription line in InitializeComponent; without the subscription the chip
        /// still raises Click, but nothing handles it.
        /// </summary>
        private Button SuggestionChip1 = new Button();
        private Button SuggestionChip2 = new Button();
        private Button SuggestionChip3 = new Button();
        private Button SuggestionChip4 = new Button();
        internal Border LandingHighlightCard1 = new Border();
        internal Border LandingHighlightCard2 = new Border();
        internal Border LandingHighlightCard3 = new Border();
        internal Border LandingHighlightCard4 = new Border();

        // Scanning view
        internal Grid ScanningGrid = new Grid();
        internal Border ScanningCardBorder = new Border();
        internal TextBlock ScanningUrlText = new TextBlock();
        /// <summary>
        /// A new ProgressBar has Minimum 0, Maximum 100 and Value 0. Until that range is changed, a
        /// percentage maps directly onto Value: a scan at 42 percent fills 42 of the 100 units of
        /// the track.
        /// </summary>
        internal ProgressBar ScanningProgressBar = new ProgressBar();
        internal TextBlock ScanningPercentText = new TextBlock();
        internal ScrollViewer ScanningStepsScrollViewer = new ScrollViewer();
        internal StackPanel ScanningStepsPanel = new StackPanel();

        // Dashboard overview
        internal ScrollViewer DashboardScrollViewer = new ScrollViewer();
        internal TextBlock MetaAuditedUrlText = new TextBlock();
        internal TextBlock MetaTimestampText = new TextBlock();
        internal StackPanel SectionOverviewContainer = new StackPanel();
        internal Border overCircleChart = new Border();
        internal TextBlock seoHealthScoreTitle = new TextBlock();
        internal System.Windows.Shapes.Path OverallScoreDialArc = new System.Windows.Shapes.Path();
        internal TextBlock ScoreNumText = new TextBlock();
        internal Border ScoreGradeBadge = new Border();
        internal TextBlock ScoreGradeLabel = new TextBlock();
        internal TextBlock StatFailedText = new TextBlock();
        internal TextBlock StatWarningText = new TextBlock();
        internal TextBlock StatPassedText = new TextBlock();
        internal Border overSevenPillChart = new Border();
        internal StackPanel CategoryScoresPanel = new StackPanel();
        internal Border overRadarChart = new Border();
        /// <summary>
        /// A Canvas does not arrange its children. Each child sits at the coordinates given by the
        /// Canvas.Left and Canvas.Top attached properties, or at the top-left corner if these are
        /// not set. So anything drawn on this radar chart, or on the performance pie canvas further
        /// down, has to be positioned explicitly.
        /// </summary>
        internal Canvas RadarCanvas = new Canvas();
        internal System.Windows.Controls.Primitives.UniformGrid seoCardScoreSec = new System.Windows.Controls.Primitives.UniformGrid();
        /// <summary>
        /// Of the seven stat tiles in this group, InitializeComponent gives a release handler to
        /// five: EEAT, passed, warning, failed and tests run. This tile and oveSizeSco receive none
        /// there.
        /// </summary>
        internal Border oveSeoSco = new Border();
        internal TextBlock StatSeoScoreText = new TextBlock();
        internal Border oveEeatSco = new Border();
        internal TextBlock StatEeatScoreText = new TextBlock();
        internal Border ovePassSco = new Border();
        internal TextBlock StatPassedCountText = new TextBlock();
        internal Border oveWarSco = new Border();
        internal TextBlock StatWarningCountText = new TextBlock();
        internal Border oveFailSco = new Border();
        internal TextBlock StatFailedCountText = new TextBlock();
        internal Border oveTestSco = new Border();
        internal TextBlock StatTestsRunText = new TextBlock();
        internal Border oveSizeSco = new Border();
        internal TextBlock StatPageSizeText = new TextBlock();
        internal Border ovePrioFix = new Border();
        internal Border PriorityUpliftBadge = new Border();
        internal TextBlock PriorityUpliftText = new TextBlock();
        internal StackPanel PriorityFixesPanel = new StackPanel();
        /// <summary>
        /// The three "view" buttons on the overview each have their own handler:
        /// ViewAllIssues_Click, ViewFullPerformance_Click and ViewFullSnippet_Click. None of these
        /// handlers is shared with another control.
        /// </summary>
        internal Button ViewAllIssuesBtn = new Button();
        internal Border oveVitaFix = new Border();
        internal Border CwvOverallStatusPill = new Border();
        internal TextBlock CwvOverallStatusText = new TextBlock();
        internal Border OverviewLcpCard = new Border();
        internal TextBlock LcpEstimatedText = new TextBlock();
        internal ProgressBar LcpProgressBar = new ProgressBar();
        internal Border OverviewClsCard = new Border();
        internal TextBlock ClsEstimatedText = new TextBlock();
        internal ProgressBar ClsProgressBar = new ProgressBar();
        internal Border OverviewInpCard = new Border();
        internal TextBlock InpEstimatedText = new TextBlock();
        internal ProgressBar InpProgressBar = new ProgressBar();
        internal Button ViewFullPerformanceBtn = new Button();
        internal Border oveSrcSc = new Border();
        internal TextBlock SerpTitleLenText = new TextBlock();
        internal TextBlock SerpUrlText = new TextBlock();
        internal TextBlock SerpTitleText = new TextBlock();
        internal TextBlock SerpDescText = new TextBlock();
        internal Button ViewFullSnippetBtn = new Button();
        internal Border ScoringMethodologyCard = new Border();

        // Overview E-E-A-T cards
        internal Border OverviewEeatCompositeBadge = new Border();
        internal TextBlock OverviewEeatCompositePillText = new TextBlock();
        /// <summary>
        /// The overview dial card has a handler of its own, OverviewEeatDialCard_MouseLeftButtonUp.
        /// A Border has no Click event, so taps on cards in this window are caught on the
        /// left-button release instead.
        /// </summary>
        internal Border OverviewEeatDialCard = new Border();
        internal System.Windows.Shapes.Path OverviewEeatDialArc = new System.Windows.Shapes.Path();
        internal TextBlock OverviewEeatDialScoreText = new TextBlock();
        internal Border OverviewEeatDialPillBorder = new Border();
        internal TextBlock OverviewEeatDialPillText = new TextBlock();
        /// <summary>
        /// Each overview dimension card shares its handler with the matching card in the E-E-A-T
        /// section: EeatExpCard_, EeatExtCard_, EeatTrustCard_ and EeatAuthCard_MouseLeftButtonUp.
        /// A change to one of these handlers therefore affects both places a card appears.
        /// </summary>
        internal Border OverviewEeatExpCard = new Border();
        internal Border OverviewEeatExpIconBorder = new Border();
        internal Border OverviewEeatExpScoreBadge = new Border();
        internal TextBlock OverviewEeatExpScoreText = new TextBlock();
        internal TextBlock OverviewEeatExpGradeText = new TextBlock();
        internal TextBlock OverviewEeatExpCountText = new TextBlock();
        internal ProgressBar OverviewEeatExpProgress = new ProgressBar();
        internal Border OverviewEeatExtCard = new Border();
        internal Border OverviewEeatExtIconBorder = new Border();
        internal Border OverviewEeatExtScoreBadge = new Border();
        internal TextBlock OverviewEeatExtScoreText = new TextBlock();
        internal TextBlock OverviewEeatExtGradeText = new TextBlock();
        internal TextBlock OverviewEeatExtCountText = new TextBlock();
        internal ProgressBar OverviewEeatExtProgress = new ProgressBar();
        internal Border OverviewEeatTrustCard = new Border();
        internal Border OverviewEeatTrustIconBorder = new Border();
        internal Border OverviewEeatTrustScoreBadge = new Border();
        internal TextBlock OverviewEeatTrustScoreText = new TextBlock();
        internal TextBlock OverviewEeatTrustGradeText = new TextBlock();
        internal TextBlock OverviewEeatTrustCountText = new TextBlock();
        internal ProgressBar OverviewEeatTrustProgress = new ProgressBar();
        internal Border OverviewEeatAuthCard = new Border();
        internal Border OverviewEeatAuthIconBorder = new Border();
        internal Border OverviewEeatAuthScoreBadge = new Border();
        internal TextBlock OverviewEeatAuthScoreText = new TextBlock();
        internal TextBlock OverviewEeatAuthGradeText = new TextBlock();
        internal TextBlock OverviewEeatAuthCountText = new TextBlock();
        internal ProgressBar OverviewEeatAuthProgress = new ProgressBar();
        /// <summary>
        /// This button and SectionViewFullEeatBtn in the E-E-A-T section both run
        /// ViewFullEeatAudit_Click.
        /// </summary>
        private Button OverviewViewFullEeatBtn = new Button();

        // Overview unlock prompt
        internal Border OverviewUnlockPromptBorder = new Border();
        internal Border ovrlyOverviewIcnBorder = new Border();
        internal System.Windows.Shapes.Path ovrlyOverviewIcn = new System.Windows.Shapes.Path();
        internal TextBlock ovrlyOverviewTtl = new TextBlock();
        internal TextBlock ovrlyOverviewSub = new TextBlock();
        /// <summary>
        /// SignIn_Click serves three buttons: this one, OverlaySignInBtn on the detailed-sections
        /// overlay and HistorySignInBtn in the signed-out history panel.
        /// </summary>
        internal Button topOverlaySignInBtn = new Button();
        /// <summary>
        /// Like the dropdown links, this pair uses PrivacyPolicy_Click and TermsOfService_Click.
        /// The same two handlers also serve the detailed-sections overlay and the sign-in loading
        /// overlay, so each handler is attached to four links.
        /// </summary>
        private TextBlock OverviewOverlayPrivacyLink = new TextBlock();
        private TextBlock OverviewOverlayTermsLink = new TextBlock();

        // Detailed sections and issues
        internal Grid DetailedSectionsHostGrid = new Grid();
        internal Grid DetailedSectionsGrid = new Grid();
        internal StackPanel SectionIssuesContainer = new StackPanel();
        /// <summary>
        /// All six filter pills share FilterPill_Click. A new filter needs both a field here and a
        /// subscription in InitializeComponent; a pill left out of the wiring still raises Click,
        /// but with no handler attached.
        /// </summary>
        internal Button FilterAllBtn = new Button();
        internal Button FilterFailedBtn = new Button();
        internal Button FilterWarningBtn = new Button();
        internal Button FilterPassedBtn = new Button();
        internal Button FilterUnableBtn = new Button();
        internal Button FilterNaBtn = new Button();
        internal Border issueSrcInptSctn = new Border();
        /// <summary>
        /// TextChanged fires on every change to Text, and that includes text set from code.
        /// Clearing or filling this box programmatically therefore runs TestSearchBox_TextChanged
        /// just as typing does.
        /// </summary>
        internal TextBox TestSearchBox = new TextBox();
        internal TextBlock SearchPlaceholderText = new TextBlock();
        internal StackPanel IssuesTestCardsPanel = new StackPanel();

        // On-page section
        internal StackPanel SectionOnPageContainer = new StackPanel();
        internal Border sectionOnPageHeader = new Border();
        internal Border OnPageScoreBorder = new Border();
        internal TextBlock OnPageScoreBadge = new TextBlock();
        internal StackPanel OnPageTestsPanel = new StackPanel();
        internal Border OnPageSerpIndexBadge = new Border();
        internal TextBlock OnPageSerpIndexText = new TextBlock();
        internal Border onPageGglSrcSeo = new Border();
        internal TextBlock OnPageSerpUrlText = new TextBlock();
        internal TextBlock OnPageSerpTitleText = new TextBlock();
        internal TextBlock OnPageSerpDescText = new TextBlock();
        internal Border OnPageSerpTitleLenBorder = new Border();
        internal TextBlock OnPageSerpTitleLenLabel = new TextBlock();
        internal TextBlock OnPageSerpTitleLenVal = new TextBlock();
        internal TextBlock OnPageSerpTitleLenStatus = new TextBlock();
        internal Border OnPageSerpDescLenBorder = new Border();
        internal TextBlock OnPageSerpDescLenLabel = new TextBlock();
        internal TextBlock OnPageSerpDescLenVal = new TextBlock();
        internal TextBlock OnPageSerpDescLenStatus = new TextBlock();
        internal Border onPageOpnGrph = new Border();
        internal StackPanel OpenGraphListPanel = new StackPanel();
        internal Border onPageTwitterSeo = new Border();
        internal StackPanel TwitterListPanel = new StackPanel();
        internal Border HeadingH1StatusBadge = new Border();
        internal TextBlock HeadingH1StatusText = new TextBlock();
        internal Border onPgeH1 = new Border();
        internal TextBlock H1CountText = new TextBlock();
        internal Border onPgeH2 = new Border();
        internal TextBlock H2CountText = new TextBlock();
        internal Border onPgeH3 = new Border();
        internal TextBlock H3CountText = new TextBlock();
        internal Border onPgeH4 = new Border();
        internal TextBlock H4CountText = new TextBlock();
        internal Border onPgeH5 = new Border();
        internal TextBlock H5CountText = new TextBlock();
        internal Border onPgeH6 = new Border();
        internal TextBlock H6CountText = new TextBlock();
        internal Border onPageTagHierarchy = new Border();
        internal TextBox HeadingOutlineBox = new TextBox();
        internal Border ImageAuditStatusBadge = new Border();
        internal TextBlock ImageAuditStatusText = new TextBlock();
        internal TextBlock ImageStatTotalNum = new TextBlock();
        internal Border ImageStatMissingBorder = new Border();
        internal TextBlock ImageStatMissingText = new TextBlock();
        internal Border ImageStatResponsiveBorder = new Border();
        internal TextBlock ImageStatResponsiveRatio = new TextBlock();
        internal TextBlock ImageStatResponsiveLabel = new TextBlock();
        internal Border ImageStatModernBorder = new Border();
        internal TextBlock ImageStatModernRatio = new TextBlock();
        internal TextBlock ImageStatModernLabel = new TextBlock();
        internal StackPanel ImageAuditRowsPanel = new StackPanel();

        // Keywords section
        internal StackPanel SectionKeywordsContainer = new StackPanel();
        internal StackPanel CommonKeywordsBarsPanel = new StackPanel();
        /// <summary>
        /// A WrapPanel moves children onto a new line when the available width runs out. The
        /// StackPanel fields elsewhere keep all children in a single row or column and never wrap.
        /// </summary>
        internal WrapPanel KeywordCloudWrapPanel = new WrapPanel();
        internal StackPanel KeywordMatrixRowsPanel = new StackPanel();
        internal WrapPanel RelatedKeywordsPanel = new WrapPanel();

        // Technical section
        internal StackPanel SectionTechnicalContainer = new StackPanel();
        internal Border sectionTechHeader = new Border();
        /// <summary>
        /// The Technical, Security, Mobile and Advanced sections each declare the same set of
        /// fields: a header border, a score border, a score TextBlock and a tests panel. None of
        /// these fields receives a handler in InitializeComponent.
        /// </summary>
        internal Border TechnicalScoreBorder = new Border();
        internal TextBlock TechnicalScoreBadge = new TextBlock();
        internal StackPanel TechnicalTestsPanel = new StackPanel();

        // Performance section
        internal StackPanel SectionPerformanceContainer = new StackPanel();
        internal Border sectionPerformanceHeader = new Border();
        internal Border PerformanceScoreBorder = new Border();
        internal TextBlock PerformanceScoreBadge = new TextBlock();
        internal Border PerfLcpCard = new Border();
        internal Border PerfLcpAccent = new Border();
        internal TextBlock PerfLcpValueText = new TextBlock();
        internal Border PerfLcpBadgeBorder = new Border();
        internal TextBlock PerfLcpBadgeText = new TextBlock();
        internal Border PerfInpCard = new Border();
        internal Border PerfInpAccent = new Border();
        internal TextBlock PerfInpValueText = new TextBlock();
        internal Border PerfInpBadgeBorder = new Border();
        internal TextBlock PerfInpBadgeText = new TextBlock();
        internal Border PerfClsCard = new Border();
        internal Border PerfClsAccent = new Border();
        internal TextBlock PerfClsValueText = new TextBlock();
        internal Border PerfClsBadgeBorder = new Border();
        internal TextBlock PerfClsBadgeText = new TextBlock();
        internal Border performanceChartContainer = new Border();
        internal Canvas PerfPieCanvas = new Canvas();
        internal StackPanel PerfPieLegendPanel = new StackPanel();
        internal StackPanel PerfRequestsBarsPanel = new StackPanel();
        internal StackPanel PerformanceTestsPanel = new StackPanel();

        // Security section
        internal StackPanel SectionSecurityContainer = new StackPanel();
        internal Border SecurityTestsPanelHeader = new Border();
        internal Border SecurityScoreBorder = new Border();
        internal TextBlock SecurityScoreBadge = new TextBlock();
        internal StackPanel SecurityTestsPanel = new StackPanel();

        // Mobile section
        internal StackPanel SectionMobileContainer = new StackPanel();
        internal Border MobileTestsPanelHeader = new Border();
        internal Border MobileScoreBorder = new Border();
        internal TextBlock MobileScoreBadge = new TextBlock();
        internal StackPanel MobileTestsPanel = new StackPanel();

        // Advanced section
        internal StackPanel SectionAdvancedContainer = new StackPanel();
        internal Border AdvancedTestsPanelHeader = new Border();
        internal Border AdvancedScoreBorder = new Border();
        internal TextBlock AdvancedScoreBadge = new TextBlock();
        internal StackPanel AdvancedTestsPanel = new StackPanel();

        // E-E-A-T section
        internal StackPanel SectionEeatContainer = new StackPanel();
        internal Border eeatHead = new Border();
        internal Border EeatPill1 = new Border();
        internal TextBlock EeatHeroScoreText = new TextBlock();
        internal Border EeatPill2 = new Border();
        internal TextBlock EeatHeroPassedText = new TextBlock();
        internal Border EeatPill3 = new Border();
        internal TextBlock EeatHeroRatingText = new TextBlock();
        internal Border SectionEeatCompositeBadge = new Border();
        internal TextBlock SectionEeatCompositePillText = new TextBlock();
        internal Border SectionEeatDialCard = new Border();
        internal System.Windows.Shapes.Path SectionEeatDialArc = new System.Windows.Shapes.Path();
        internal TextBlock SectionEeatDialScoreText = new TextBlock();
        internal Border SectionEeatDialPillBorder = new Border();
        internal TextBlock SectionEeatDialPillText = new TextBlock();
        internal Border SectionEeatExpCard = new Border();
        internal Border SectionEeatExpIconBorder = new Border();
        internal Border SectionEeatExpScoreBadge = new Border();
        internal TextBlock SectionEeatExpScoreText = new TextBlock();
        internal TextBlock SectionEeatExpGradeText = new TextBlock();
        internal TextBlock SectionEeatExpCountText = new TextBlock();
        internal ProgressBar SectionEeatExpProgress = new ProgressBar();
        internal Border SectionEeatExtCard = new Border();
        internal Border SectionEeatExtIconBorder = new Border();
        internal Border SectionEeatExtScoreBadge = new Border();
        internal TextBlock SectionEeatExtScoreText = new TextBlock();
        internal TextBlock SectionEeatExtGradeText = new TextBlock();
        internal TextBlock SectionEeatExtCountText = new TextBlock();
        internal ProgressBar SectionEeatExtProgress = new ProgressBar();
        internal Border SectionEeatTrustCard = new Border();
        internal Border SectionEeatTrustIconBorder = new Border();
        internal Border SectionEeatTrustScoreBadge = new Border();
        internal TextBlock SectionEeatTrustScoreText = new TextBlock();
        internal TextBlock SectionEeatTrustGradeText = new TextBlock();
        internal TextBlock SectionEeatTrustCountText = new TextBlock();
        internal ProgressBar SectionEeatTrustProgress = new ProgressBar();
        internal Border SectionEeatAuthCard = new Border();
        internal Border SectionEeatAuthIconBorder = new Border();
        internal Border SectionEeatAuthScoreBadge = new Border();
        internal TextBlock SectionEeatAuthScoreText = new TextBlock();
        internal TextBlock SectionEeatAuthGradeText = new TextBlock();
        internal TextBlock SectionEeatAuthCountText = new TextBlock();
        internal ProgressBar SectionEeatAuthProgress = new ProgressBar();
        private Button SectionViewFullEeatBtn = new Button();
        internal Border EeatDimensionCardsStart = new Border();
        internal Border EeatExpHeaderBadgeBorder = new Border();
        internal TextBlock EeatExpHeaderBadgeText = new TextBlock();
        /// <summary>
        /// Despite the names, the four ...CardsGrid fields in this section are StackPanels. They
        /// stack their children in one direction and do not lay them out in rows and columns.
        /// </summary>
        internal StackPanel EeatExpCardsGrid = new StackPanel();
        internal Border eeatExpertiseSctn = new Border();
        internal Border EeatExtHeaderBadgeBorder = new Border();
        internal TextBlock EeatExtHeaderBadgeText = new TextBlock();
        internal StackPanel EeatExtCardsGrid = new StackPanel();
        internal Border eeatAuthoritativenessSctn = new Border();
        internal Border EeatAuthHeaderBadgeBorder = new Border();
        internal TextBlock EeatAuthHeaderBadgeText = new TextBlock();
        internal StackPanel EeatAuthCardsGrid = new StackPanel();
        internal Border eeatTrustworthinessSctn = new Border();
        internal Border EeatTrustHeaderBadgeBorder = new Border();
        internal TextBlock EeatTrustHeaderBadgeText = new TextBlock();
        internal StackPanel EeatTrustCardsGrid = new StackPanel();

        // History section
        internal StackPanel SectionHistoryContainer = new StackPanel();
        internal Border AuditHistoryHeaderIconBorder = new Border();
        internal System.Windows.Shapes.Path AuditHistoryHeaderIconPath = new System.Windows.Shapes.Path();
        /// <summary>
        /// The history view keeps separate panels for the loading, signed-out, table and empty
        /// states. Among the history fields, only ClearHistoryBtn and HistorySignInBtn get
        /// handlers, ClearHistory_Click and SignIn_Click respectively.
        /// </summary>
        internal Button ClearHistoryBtn = new Button();
        internal Border HistoryLoadingPanel = new Border();
        internal Border HistorySignedOutStatePanel = new Border();
        private Button HistorySignInBtn = new Button();
        internal StackPanel HistoryTableContainer = new StackPanel();
        internal StackPanel HistoryListPanel = new StackPanel();
        internal Border HistoryEmptyStatePanel = new Border();

        // Detailed sections unlock overlay
        internal Grid DetailedSectionsOverlay = new Grid();
        internal Border DetailedSectionsOverlayBackdrop = new Border();
        internal Border UnlockOverlayBorder = new Border();
        internal Border ovrlyIcnBorder = new Border();
        internal System.Windows.Shapes.Path ovrlyIcn = new System.Windows.Shapes.Path();
        internal TextBlock ovrlyTtl = new TextBlock();
        internal TextBlock ovrlySub = new TextBlock();
        internal Button OverlaySignInBtn = new Button();
        private TextBlock OverlayPrivacyLink = new TextBlock();
        private TextBlock OverlayTermsLink = new TextBlock();

        // Footer
        internal Border AppFooterBorder = new Border();
        internal TextBlock FooterAppNameText = new TextBlock();
        internal TextBlock FooterAppVersionText = new TextBlock();
        /// <summary>
        /// Both the link text and its border have the same handler attached to the release. The
        /// link's handler marks the event handled, so one click opens the page once.
        /// </summary>
        internal TextBlock parentCoLink = new TextBlock();
        internal Border parentCoBorder = new Border();

        // Sign-in loading overlay
        internal Grid BodyLoadingOverlay = new Grid();
        /// <summary>
        /// These three transforms and ShimmerProgressTranslate are not elements. A transform
        /// changes nothing on screen until an element uses it as its render or layout transform.
        /// </summary>
        internal RotateTransform BodyLoadingSpinnerRotate = new RotateTransform();
        internal RotateTransform BodyLoadingInnerRotate = new RotateTransform();
        internal ScaleTransform GoogleLogoScale = new ScaleTransform();
        internal Border ShimmerProgressBar = new Border();
        internal TranslateTransform ShimmerProgressTranslate = new TranslateTransform();
        internal Ellipse PulsingStatusDot = new Ellipse();
        internal TextBlock SignInStatusLabel = new TextBlock();
        /// <summary>
        /// CancelSignInBtn is private and the only control wired to CancelSignIn_Click. Its privacy
        /// and terms links reuse the same two handlers as the other overlays.
        /// </summary>
        private Button CancelSignInBtn = new Button();
        private TextBlock LoadingPrivacyLink = new TextBlock();
        private TextBlock LoadingTermsLink = new TextBlock();
        internal Grid ModalDialogOverlay = new Grid();

        /// <summary>
        /// Subscribes handlers only and creates no controls, because every field above already
        /// holds its instance. Each element-and-event pair receives exactly one handler, so the
        /// order of the lines does not affect behaviour. Calling the method again adds a second
        /// subscription to every event, and each click or key press would then run its handler
        /// twice. Borders and TextBlocks have no Click event, so cards, tiles and links are wired
        /// to MouseLeftButtonUp. Buttons raise Click on release as well by default.
        /// </summary>
        private void InitializeComponent()
        {
            AppHeaderBorder.MouseLeftButtonDown += Header_MouseLeftButtonDown;
            AppHeaderBorder.MouseMove += Header_MouseMove;
            AppHeaderBorder.MouseLeftButtonUp += Header_MouseLeftButtonUp;
            BrandPanel.MouseDown += Brand_MouseDown;
            ThemeToggleBtn.Click += ThemeToggleBtn_Click;
            ProfileAvatarBtn.Click += ProfileAvatar_Click;
            DropdownLogoutBtn.Click += DropdownLogout_Click;
            DropdownSignInBtn.Click += DropdownSignIn_Click;
            DropdownPrivacyLink.MouseLeftButtonUp += PrivacyPolicy_Click;
            DropdownTermsLink.MouseLeftButtonUp += TermsOfService_Click;
            WindowMinimizeBtn.Click += MinimizeBtn_Click;
            WindowMaximizeBtn.Click += MaximizeBtn_Click;
            WindowCloseBtn.Click += CloseBtn_Click;

            NavTabOverview.Click += NavTab_Click;
            NavTabIssues.Click += NavTab_Click;
            NavTabOnPage.Click += NavTab_Click;
            NavTabKeywords.Click += NavTab_Click;
            NavTabTechnical.Click += NavTab_Click;
            NavTabPerformance.Click += NavTab_Click;
            NavTabSecurity.Click += NavTab_Click;
            NavTabMobile.Click += NavTab_Click;
            NavTabAdvanced.Click += NavTab_Click;
            NavTabEeat.Click += NavTab_Click;
            NavTabHistory.Click += NavTab_Click;

            HeaderUrlInput.KeyDown += HeaderUrlInput_KeyDown;
            HeaderSearchBtn.Click += HeaderSearchBtn_Click;
            RescanBtn.Click += Rescan_Click;
            CopySummaryBtn.Click += CopySummary_Click;
            ExportJsonBtn.Click += ExportJson_Click;

            LandingUrlInput.KeyDown += LandingUrlInput_KeyDown;
            LandingAuditBtn.Click += LandingAudit_Click;
            SuggestionChip1.Click += SuggestionChip_Click;
            SuggestionChip2.Click += SuggestionChip_Click;
            SuggestionChip3.Click += SuggestionChip_Click;
            SuggestionChip4.Click += SuggestionChip_Click;

            oveEeatSco.MouseLeftButtonUp += OveEeatSco_MouseLeftButtonUp;
            ovePassSco.MouseLeftButtonUp += OvePassSco_MouseLeftButtonUp;
            oveWarSco.MouseLeftButtonUp += OveWarSco_MouseLeftButtonUp;
            oveFailSco.MouseLeftButtonUp += OveFailSco_MouseLeftButtonUp;
            oveTestSco.MouseLeftButtonUp += OveTestSco_MouseLeftButtonUp;
            ViewAllIssuesBtn.Click += ViewAllIssues_Click;
            ViewFullPerformanceBtn.Click += ViewFullPerformance_Click;
            ViewFullSnippetBtn.Click += ViewFullSnippet_Click;

            OverviewEeatDialCard.MouseLeftButtonUp += OverviewEeatDialCard_MouseLeftButtonUp;
            OverviewEeatExpCard.MouseLeftButtonUp += EeatExpCard_MouseLeftButtonUp;
            OverviewEeatExtCard.MouseLeftButtonUp += EeatExtCard_MouseLeftButtonUp;
            OverviewEeatTrustCard.MouseLeftButtonUp += EeatTrustCard_MouseLeftButtonUp;
            OverviewEeatAuthCard.MouseLeftButtonUp += EeatAuthCard_MouseLeftButtonUp;
            OverviewViewFullEeatBtn.Click += ViewFullEeatAudit_Click;

            topOverlaySignInBtn.Click += SignIn_Click;
            OverviewOverlayPrivacyLink.MouseLeftButtonUp += PrivacyPolicy_Click;
            OverviewOverlayTermsLink.MouseLeftButtonUp += TermsOfService_Click;

            FilterAllBtn.Click += FilterPill_Click;
            FilterFailedBtn.Click += FilterPill_Click;
            FilterWarningBtn.Click += FilterPill_Click;
            FilterPassedBtn.Click += FilterPill_Click;
            FilterUnableBtn.Click += FilterPill_Click;
            FilterNaBtn.Click += FilterPill_Click;
            TestSearchBox.TextChanged += TestSearchBox_TextChanged;

            SectionEeatExpCard.MouseLeftButtonUp += EeatExpCard_MouseLeftButtonUp;
            SectionEeatExtCard.MouseLeftButtonUp += EeatExtCard_MouseLeftButtonUp;
            SectionEeatTrustCard.MouseLeftButtonUp += EeatTrustCard_MouseLeftButtonUp;
            SectionEeatAuthCard.MouseLeftButtonUp += EeatAuthCard_MouseLeftButtonUp;
            SectionViewFullEeatBtn.Click += ViewFullEeatAudit_Click;

            ClearHistoryBtn.Click += ClearHistory_Click;
            HistorySignInBtn.Click += SignIn_Click;

            OverlaySignInBtn.Click += SignIn_Click;
            OverlayPrivacyLink.MouseLeftButtonUp += PrivacyPolicy_Click;
            OverlayTermsLink.MouseLeftButtonUp += TermsOfService_Click;

            parentCoLink.MouseLeftButtonUp += ParentCoLink_MouseLeftButtonUp;
            parentCoBorder.MouseLeftButtonUp += ParentCoLink_MouseLeftButtonUp;

            CancelSignInBtn.Click += CancelSignIn_Click;
            LoadingPrivacyLink.MouseLeftButtonUp += PrivacyPolicy_Click;
            LoadingTermsLink.MouseLeftButtonUp += TermsOfService_Click;
        }
    }
}
