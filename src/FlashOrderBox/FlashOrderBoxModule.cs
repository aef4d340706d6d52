/*
 * Prism module that wires the flash order box into the host. On initialization it resolves the
 * shared services once into static properties, registers its two views with named regions and adds
 * its menu entry. Other classes such as ChangeOrderWindow read these static properties directly,
 * so initialization must happen before those classes are first used.
 */
using FlashOrderBox.ViewModels;
using FlashOrderBox.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine.Domains.Menu;
using Puzzle.Predefine.Enum.Menu;
using Puzzle.Predefine.Interfaces.Culture;
using Puzzle.Predefine.Interfaces.Menu;
using Puzzle.Predefine.Interfaces.Services;
using Puzzle.Predefine.Interfaces.Services.Order;
using Puzzle.Predefine.Interfaces.Services.Quote;


namespace FlashOrderBox
{
    public class FlashOrderBoxModule : IModule
    {
        /// <summary>
        /// These static properties are shared by the whole module. Each is assigned only while
        /// still null, so a later initialization keeps the first instances.
        /// </summary>
        public static IContainerProvider ContainerProvider { get; private set; }
        public static ICommonLogs CommonLogs { get; private set; }
        public static ILanguageSupport LanguageSupport { get; private set; }
        public static IOrderService OrderService { get; private set; }
        public static IQuoteService QuoteService { get; private set; }
        public static IAccountService AccountService { get; private set; }
        public static IGobalSetting GobalSetting { get; private set; }


        /// <summary>
        /// Prism calls this after the module's types are registered. The order below resolves the
        /// container first, because every later lookup uses it.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            if (ContainerProvider == null)
            {
                ContainerProvider = containerProvider;
            }
            if (CommonLogs == null)
            {
                // The log and the order and quote services come from factories. The language,
                // account and global-setting services are resolved directly.
                ICommonLogsFactory commonLogsFactory = ContainerProvider.Resolve<ICommonLogsFactory>();
                CommonLogs = commonLogsFactory.GetInstance();
            }
            if (LanguageSupport == null)
            {
                LanguageSupport = ContainerProvider.Resolve<ILanguageSupport>();
            }
            if (OrderService == null)
            {
                IOrderServiceFactory factory = ContainerProvider.Resolve<IOrderServiceFactory>();
                OrderService = factory.FetchOrderService();
            }
            if (QuoteService == null)
            {
                IQuoteServiceFactory factory = ContainerProvider.Resolve<IQuoteServiceFactory>();
                QuoteService = factory.FetchQuoteService();
            }
            if (AccountService == null)
            {
                AccountService = ContainerProvider.Resolve<IAccountService>();
            }
            if (GobalSetting == null)
            {
                GobalSetting = ContainerProvider.Resolve<IGobalSetting>();
            }

            

            // The views are attached by region name, so any region with that name in the shell
            // receives the view.
            IRegionManager manager = containerProvider.Resolve<IRegionManager>();
            manager.RegisterViewWithRegion("FlashOrderBoxView", typeof(FlashOrderBoxView));
            manager.RegisterViewWithRegion("NumberSetterControl", typeof(NumberSetterControl));

            // The menu entry goes into the host's main menu, which is looked up by the name the
            // factory reports.
            IMenuManagerFactory factoryMenuManager = containerProvider.Resolve<IMenuManagerFactory>();
            IMenuManager menuManager = factoryMenuManager.FetchMenuManager(factoryMenuManager.GetMainMenuName());

            // The entry's window is topmost and cannot be maximized. It opens at 350 by 670 with a
            // minimum of 180 by 320, and its title and control name both come from the view's type
            // name.
            menuManager.UpdateMenuItem((MenuGroup)2000, 2000, new MenuContext()
            {
                WindowTitle = typeof(FlashOrderBoxView).Name,
                Group = (MenuGroup)2000,
                WidgetType = (MenuGroupItems)2000,
                MenuGroupItemIndex = 2000,
                ControlName = typeof(FlashOrderBoxView).Name,
                Width = 350,
                Height = 670,
                MinHeight = 320,
                MinWidth = 180,
                RegionType = typeof(FlashOrderBoxView),
                MdiChildTitleRegionType = MenuGroupItems.RightTitle.ToString(),
                MdiChildMaskRegionType = MenuGroupItems.RightTitle.ToString(),
                EnableMaximize = false,
                Topmost = true
            });
        }


        /// <summary>
        /// The module registers no types of its own; it only resolves services the host provides.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }
    }
}
