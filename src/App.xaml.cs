/*
 * Sets up the Xamarin.Forms application. Static members hold the shared navigation root, the
 * database, the date format and user state, and typed properties read theme colors from the app
 * resources. ConfigureIoCContainer registers two services by hand. It then uses reflection over
 * the Racklog assembly to register classes whose names end in Page, ViewModel, Manager or
 * DataAccess, each group with its own base-type or interface condition, and builds the provider.
 * The constructor resolves HomePage and the navigation service from that container, so
 * registration has to come before an App is created.
 */
using Microsoft.Extensions.DependencyInjection;
using RackLog.Models;
using RackLog.Services.Database;
using RackLog.Services.Media;
using RackLog.Services.Navigation;
using RackLog.Utility;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using RackLog.Views;
using RackLog.Views.Pages;
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog
{
    public partial class App : Application
    {
        #region Used Services

        /// <summary>
        /// Root page of the app. The constructor assigns it as MainPage, so all navigation runs
        /// inside this one static instance.
        /// </summary>
        public static readonly NavigationPage Navigation = new TransitionNavigationPage();
        public static RacklogDatabase Database = new RacklogDatabase();
        public static string DateFormat { get; set; } = "dd.MM.yyyy";
        public static bool IsQCEnabled { get; set; } = false;

        /// <summary>
        /// Not cached here: each read asks IocHelper to resolve the service again.
        /// </summary>
        public static INavigationService NavigationManager => IocHelper.Resolve<INavigationService>();
        public static IMediaService MediaService => IocHelper.Resolve<IMediaService>();
        public static bool IsLicenseAvailable { get; set; }
        public static User CurrentUser { get; set; }

        #endregion

        #region ColorHelperProperty

        /// <summary>
        /// Each color property looks up its key in the current application resources on every read
        /// and casts the result to Color. The key must therefore exist there and hold a Color
        /// value.
        /// </summary>
        public static Color PrimaryColor => (Color)Current.Resources["Primary"];
        public static Color PrimaryVariantColor => (Color)Current.Resources["PrimaryVariant"];
        public static Color OnPrimaryColor => (Color)Current.Resources["OnPrimary"];
        public static Color SecondaryColor => (Color)Current.Resources["Secondary"];
        public static Color SecondaryVariantColor => (Color)Current.Resources["SecondaryVariant"];
        public static Color OnSecondaryColor => (Color)Current.Resources["OnSecondary"];
        public static Color BackgroundColor => (Color)Current.Resources["Background"];
        public static Color OnBackgroundColor => (Color)Current.Resources["OnBackground"];
        public static Color OnBackgroundVariantColor => (Color)Current.Resources["OnBackgroundVariant"];
        public static Color SurfaceColor => (Color)Current.Resources["Surface"];
        public static Color OnSurfaceColor => (Color)Current.Resources["OnSurface"];
        public static Color OnSurfaceVariantColor => (Color)Current.Resources["OnSurfaceVariant"];
        public static Color ErrorColor => (Color)Current.Resources["Error"];
        public static Color OnErrorColor => (Color)Current.Resources["OnError"];
        public static Color BadgeColor => (Color)Current.Resources["Badge"];
        public static Color OnBadgeColor => (Color)Current.Resources["OnBadge"];
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            InitializeComponent();

            // MainPage is set before HomePage is inserted, so the stack the navigation service
            // edits is already the app's root page.
            MainPage = Navigation;

            //HomePage ist keine Page Control... Die von Haus aus verbauten unterstützen die dynamische Auflösung beim statischen Navigation Stack nicht
            var homePage = IocHelper.Resolve<HomePage>();

            NavigationManager.ClearNavigationAndInsertPage(homePage);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Registers the dependencies.
        /// </summary>
        public static void RegisterDependencies()
        {
            //Services
            IocHelper.ServiceCollection.AddSingleton<INavigationService, NavigationService>();
            IocHelper.ServiceCollection.AddSingleton<IMediaService, MediaService>();

            //Pages, ViewModels, Manager using the suffixnames
            var assy = Assembly.Load(new AssemblyName("Racklog"));
            // Pages and view models are transient, so each resolve creates a new instance.
            // Managers and data-access classes are singletons registered against their matching
            // interface.
            RegisterAssemblyTypes(assy, "Page", typeof(ContentPage), ServiceLifetime.Transient);
            RegisterAssemblyTypes(assy, "ViewModel", typeof(BaseViewModel), ServiceLifetime.Transient);
            RegisterAssemblyTypes(assy, "Manager", ServiceLifetime.Singleton);
            RegisterAssemblyTypes(assy, "DataAccess", ServiceLifetime.Singleton);
        }

        private static void RegisterAssemblyTypes(Assembly asm, string typeEndsWith, Type baseType,
            ServiceLifetime lifetime = ServiceLifetime.Singleton)
        {
            // IsSubclassOf is true only for strictly derived types, so the base type itself is
            // never registered. For example, a SettingsPage deriving from ContentPage qualifies,
            // while a class ending in Page that derives from something else is skipped.
            foreach (var tp in asm.GetTypes().Where(tp => tp.IsClass && tp.Name.EndsWith(typeEndsWith) && tp.IsSubclassOf(baseType)))
                {
                // Any lifetime other than Transient or Scoped falls through to singleton.
                switch (lifetime)
                {
                    case ServiceLifetime.Transient:
                        IocHelper.ServiceCollection.AddTransient(Type.GetType(tp.FullName));
                        break;
                    case ServiceLifetime.Scoped:
                        IocHelper.ServiceCollection.AddScoped(Type.GetType(tp.FullName));
                        break;
                    default:
                        IocHelper.ServiceCollection.AddSingleton(Type.GetType(tp.FullName));
                        break;
                }
            }
        }

        /// <summary>
        /// Overload for classes resolved through an interface. Each candidate is registered as the
        /// implementation of the first interface whose name matches its own.
        /// </summary>
        private static void RegisterAssemblyTypes(Assembly asm, string typeEndsWith,
            ServiceLifetime lifetime = ServiceLifetime.Singleton)
        {
            foreach (var tm in asm.GetTypes().Where(tm => tm.IsClass && tm.Name.EndsWith(typeEndsWith)))
            {
                // The class name is passed as the filter criteria. For example, class OrderManager
                // matches an interface whose full name ends in IOrderManager, compared ignoring
                // case. Classes with no matching interface are skipped without error.
                var interfaceType = tm.FindInterfaces(InterfaceFilter, tm.Name).FirstOrDefault();
                if (interfaceType != null)
                    switch (lifetime)
                    {
                        case ServiceLifetime.Transient:
                            IocHelper.ServiceCollection.AddTransient(Type.GetType(interfaceType.FullName),
                                Type.GetType(tm.FullName));
                            break;
                        case ServiceLifetime.Scoped:
                            IocHelper.ServiceCollection.AddScoped(Type.GetType(interfaceType.FullName),
                                Type.GetType(tm.FullName));
                            break;
                        default:
                            IocHelper.ServiceCollection.AddSingleton(Type.GetType(interfaceType.FullName),
                                Type.GetType(tm.FullName));
                            break;
                    }
            }
        }

        /// <summary>
        /// type.ToString() yields the namespace-qualified name, so only its ending is compared with
        /// "I" plus the class name.
        /// </summary>
        private static bool InterfaceFilter(Type type, object filterCriteria)
        {
            return type.ToString().EndsWith("I" + filterCriteria, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Configures the io c container.
        /// </summary>
        public static void ConfigureIoCContainer()
        {
            // Registrations are made first so the provider built next includes them.
            RegisterDependencies();
            IocHelper.BuildServiceProvider();
        }

        /// <summary>
        /// The lifecycle hooks are empty, so App does no work on start, sleep or resume.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        #endregion
    }
}
