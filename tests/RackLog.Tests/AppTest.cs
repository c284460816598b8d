using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using RackLog.Models;
using RackLog.Phone;
using SQLite;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RackLog.Tests
{
    /// <summary>
    /// Each test starts the app on the stand-in phone with an empty database and works it as a
    /// user would, by the texts on the screen.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "racklog-tests-" + Guid.NewGuid().ToString("N"));

        protected readonly StringWriter Console = new StringWriter();
        readonly TextWriter _originalConsole = System.Console.Out;
        protected Phone.Phone Phone;

        static AppTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
        }

        protected AppTest()
        {
            System.Console.SetOut(Console);
            Environment.SetEnvironmentVariable("RACKLOG_PHOTO", null);
            // The app's own files are found from any folder, as a phone's app is started from none.
            Directory.SetCurrentDirectory(Path.GetTempPath());
        }

        public void Dispose()
        {
            System.Console.SetOut(_originalConsole);
        }

        /// <summary>
        /// Starts the app on an empty database, or on the given user.
        /// </summary>
        protected void Start(bool qualityCheckEdition = false, User storedUser = null)
        {
            PhonePlatform.Init();
            // An empty database whose new rows count from 1 again, so the first user saved is
            // user 1, as on a new phone.
            using (var connection = new SQLiteConnection(Config.DatabasePath))
            {
                connection.CreateTable<User>();
                connection.CreateTable<SteelDetail>();
                connection.CreateTable<QualityCheck>();
                foreach (var table in new[] { "User", "SteelDetail", "QualityCheck", "sqlite_sequence" })
                    connection.Execute($"DELETE FROM {table}");
            }
            if (storedUser != null)
                Stored(() => App.Database.SaveUserAsync(storedUser));
            Phone = RackLog.Phone.Phone.Start(qualityCheckEdition);
        }

        /// <summary>
        /// Runs a database call off the main thread, as the app's own background work does.
        /// </summary>
        protected static T Stored<T>(Func<Task<T>> query) => Task.Run(query).Result;

        /// <summary>
        /// Starts the app behind the licence check, as a user with a valid licence would be.
        /// </summary>
        protected void StartLicensed(bool qualityCheckEdition = false)
        {
            Start(qualityCheckEdition);
            App.IsLicenseAvailable = true;
            App.CurrentUser = new User { Name = "Erika Muster", Phone = "0170 1234567" };
        }

        /// <summary>
        /// Opens the detail page of a stored container "Rahmen 12" with the given protocols.
        /// </summary>
        protected void OpenContainer(params SteelProtocol[] protocols) => OpenContainer(null, protocols);

        protected void OpenContainer(string picture, params SteelProtocol[] protocols)
        {
            StartLicensed();
            Stored(() => App.Database.SaveSteelAsync(new SteelDetail
            {
                Company = "Stahlbau Nord", ContainerNumber = "12", ComponentName = "Rahmen",
                AdditionalInputsJson = "[]", AdditionalTelephonesJson = "[]",
                IsCaptured = picture != null, ImageBase64String = picture,
                SteelProtocolsJson = JsonConvert.SerializeObject(protocols)
            }));
            Tap("Stahl");
            Tap("Rahmen 12");
        }

        protected static List<SteelProtocol> StoredProtocols() =>
            JsonConvert.DeserializeObject<List<SteelProtocol>>(Stored(() => App.Database.GetSteelsAsync()).Single().SteelProtocolsJson) ?? new List<SteelProtocol>();

        /// <summary>
        /// A new protocol with status Prototype and place Kiel, on page 2.
        /// </summary>
        protected void OpenNewProtocolPageTwo()
        {
            OpenContainer();
            Tap("Neues Protokoll erstellen");
            Type("Ort *", "Kiel");
            Type("Behälterlieferant", "Stahlbau Nord");
            Tap("WEITER");
        }

        protected string Screen => Phone.Render();

        protected ScreenItem Item(string text, int index = 0)
        {
            var items = Phone.Items.Where(i => i.Text.Contains(text)).ToList();
            Assert.True(items.Count > index, $"No \"{text}\" on the screen:\n{Screen}");
            return items[index];
        }

        protected void Tap(string text, int index = 0) => Phone.Execute($"tap {Item(text, index).Number}");

        protected void Type(string text, string value, int index = 0) => Phone.Execute($"type {Item(text, index).Number} {value}");

        /// <summary>
        /// Types into the index-th entry or editor that has no placeholder.
        /// </summary>
        protected void TypeUnlabelled(int index, string value) =>
            Phone.Execute($"type {Phone.Items.Where(i => i.Kind == "type" && i.Text.StartsWith(" = ")).ElementAt(index).Number} {value}");

        protected void TypeInto(Element element, string value) =>
            Phone.Execute($"type {Phone.Items.First(i => i.Element == element).Number} {value}");

        protected void TapOn(Element element) =>
            Phone.Execute($"tap {Phone.Items.First(i => i.Element == element).Number}");

        protected void Pick(string text, string value) => Phone.Execute($"pick {Item(text).Number} {value}");

        protected void Answer(string button)
        {
            Assert.True(Phone.Alert != null, $"No alert on the screen:\n{Screen}");
            Phone.Execute(button);
        }

        protected void ExpectAlert(string message)
        {
            Assert.True(Phone.Alert != null, $"No alert \"{message}\":\n{Screen}");
            Assert.Equal(message, Phone.Alert.Message);
        }

        protected T TopContext<T>() => Assert.IsType<T>(Phone.TopPage.BindingContext);

        /// <summary>
        /// Makes the camera and gallery hand over a small picture.
        /// </summary>
        protected static void ChoosePhoto()
        {
            var path = Path.Combine(DataFolder, "photo.png");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(DataFolder);
                File.Copy(Path.Combine(AppContext.BaseDirectory, "pdfcross.png"), path);
            }
            Environment.SetEnvironmentVariable("RACKLOG_PHOTO", path);
        }

        /// <summary>
        /// Makes the camera fail, as when the user has not allowed it, takes a photo and expects
        /// the failure to be shown and the page to be usable again.
        /// </summary>
        protected void ExpectPhotoError(string photoButton)
        {
            Environment.SetEnvironmentVariable("RACKLOG_PHOTO", Path.Combine(DataFolder, "missing.png"));
            Tap(photoButton);
            Answer("Open Camera");
            Assert.True(Phone.Alert?.Title == "Error", $"No error alert:\n{Screen}");
            Answer("Ok");
            Assert.DoesNotContain("(busy)", Screen);
        }

        /// <summary>
        /// Takes a photo and cancels it.
        /// </summary>
        protected void CancelPhoto(string photoButton)
        {
            Environment.SetEnvironmentVariable("RACKLOG_PHOTO", null);
            Tap(photoButton);
            Answer("Open Gallery");
        }
    }
}
