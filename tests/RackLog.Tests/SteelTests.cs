/*
 * UI tests for the steel container screens: listing, creating, editing, deleting protocols and
 * containers, search, and popping back through the navigation stack. Store seeds a SteelDetail
 * whose extra input rows, phones and protocols are JSON strings, and StoredSteels reads them back,
 * so each test can compare screen state with the database. Row fields and the size fields have no
 * labels, so tests reach them through their BorderlessEntry elements and binding contexts.
 * Creating and editing share CreateSteelPage and its mandatory-field check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RackLog.Models;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using RackLog.Views.Controls;
using RackLog.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace RackLog.Tests
{
    public class SteelTests : AppTest
    {
        /// <summary>
        /// Saves a container with one input row, one phone and the given protocols, and returns the
        /// same object so a test can change it and save again. The list titles it as component name
        /// then container number, for example Rahmen 12.
        /// </summary>
        static SteelDetail Store(string componentName, string containerNumber, params SteelProtocol[] protocols)
        {
            var steel = new SteelDetail
            {
                Company = "Stahlbau Nord",
                ContainerNumber = containerNumber,
                ComponentName = componentName,
                AdditionalInputsJson = JsonConvert.SerializeObject(new[] { new AdditionalInput { LeftText = "Boden", RightText = "4711" } }),
                AdditionalTelephonesJson = JsonConvert.SerializeObject(new[] { new AdditionalPhone { Phone = "0170 555" } }),
                SteelProtocolsJson = JsonConvert.SerializeObject(protocols)
            };
            Stored(() => App.Database.SaveSteelAsync(steel));
            return steel;
        }

        /// <summary>
        /// Reads back every stored container, waiting for the asynchronous call.
        /// </summary>
        static List<SteelDetail> StoredSteels() => Stored(() => App.Database.GetSteelsAsync());

        [Fact]
        public void ContainerListShowsTheStoredContainersOrTheEmptyNote()
        {
            StartLicensed();
            Tap("Stahl");
            Assert.IsType<SteelHomePage>(Phone.TopPage);
            Assert.Contains("No records", Screen);

            // Returns to the start page so the list is reloaded with the two seeded containers.
            Phone.Execute("back");
            Store("Rahmen", "12");
            Store("Deckel", "7");
            Tap("Stahl");

            Assert.DoesNotContain("No records", Screen);
            Tap("Deckel 7");
            Assert.IsType<SteelDetailHomePage>(Phone.TopPage);
            Assert.Equal("Deckel 7", TopContext<SteelDetailHomeViewModel>().SteelName);
        }

        [Fact]
        public void CreateContainerStoresEveryEntryRowPhoneAndPhoto()
        {
            StartLicensed();
            Tap("Stahl");
            Tap("Neuen Behälter anlegen");
            Assert.IsType<CreateSteelPage>(Phone.TopPage);

            // The placeholders ending in an asterisk are the mandatory fields tested further down.
            foreach (var (placeholder, value) in new[] { ("Firma/OEM*", "Stahlbau Nord"), ("Standort", "Kiel"), ("Ansprechpartner", "Herr Lange"),
                ("Behälter Nummer*", "12"), ("Bauteilbezeichnung*", "Rahmen"), ("Bauteilgewicht (kg)", "35"), ("Bemerkung", "neu"),
                ("Tara (kg)", "120"), ("Inhalt", "8 Stück"), ("Stapelfaktor 1+", "3"), ("Stapelprinzip", "Ecke") })
                Type(placeholder, value);
            // The foldable switch is found by its off text; switching it sets IsFoldable, and the
            // folded height is typed next.
            Phone.Execute($"toggle {Item("off").Number}");
            Type("Höhe geklappt", "400");
            // The enabled unlabelled entries are, in order, telephone, length, breadth and height,
            // as the stored values below confirm.
            var entries = Phone.Items.Where(i => i.Element is BorderlessEntry entry && entry.IsEnabled).Select(i => i.Element).ToList();
            TypeInto(entries[0], "4711");
            TypeInto(entries[1], "1200");
            TypeInto(entries[2], "800");
            TypeInto(entries[3], "1000");

            // Two input rows give four entries, two per row. The first row is filled and the
            // second closed, leaving one stored input.
            Tap("add", 0);
            Tap("add", 0);
            var rows = RowEntries<AdditionalInput>();
            Assert.Equal(4, rows.Count);
            TypeInto(rows[0], "Boden");
            TypeInto(rows[1], "0815");
            Tap("close", 1);
            // The remaining add and close taps must still leave exactly one input row and one
            // phone in the stored JSON.
            Tap("add", 0);
            Tap("add", 1);
            Tap("add", 1);
            TypeInto(RowEntries<AdditionalPhone>()[0], "0170 555");
            Tap("close", 3);
            ChoosePhoto();
            Tap("camera");
            Answer("Open Camera");

            Tap("SICHERN");
            ExpectAlert("Successfully created");
            Answer("Ok");

            Assert.IsType<SteelHomePage>(Phone.TopPage);
            Assert.Contains("Rahmen 12", Screen);
            var steel = Assert.Single(StoredSteels());
            Assert.Equal(("Stahlbau Nord", "Kiel", "Herr Lange", "12", "Rahmen", "35", "neu", "120", "8 Stück", "3", "Ecke", true, "400", "4711", "1200", "800", "1000"),
                (steel.Company, steel.Location, steel.ContactPerson, steel.ContainerNumber, steel.ComponentName, steel.ComponentWeight, steel.Comment,
                 steel.Tara, steel.Content, steel.BatchFactor, steel.StackingPrinciple, steel.IsFoldable, steel.HeightFolded, steel.TelephoneNumber,
                 steel.Length, steel.Breadth, steel.Height));
            var input = Assert.Single(JsonConvert.DeserializeObject<List<AdditionalInput>>(steel.AdditionalInputsJson));
            Assert.Equal(("Boden", "0815"), (input.LeftText, input.RightText));
            Assert.Equal("0170 555", Assert.Single(JsonConvert.DeserializeObject<List<AdditionalPhone>>(steel.AdditionalTelephonesJson)).Phone);
            Assert.True(steel.IsCaptured);
            // The stored image must be the base64 of the file named by RACKLOG_PHOTO, which is the
            // photo the camera answer returns.
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Environment.GetEnvironmentVariable("RACKLOG_PHOTO"))), steel.ImageBase64String);
        }

        /// <summary>
        /// Finds the entries whose binding context is a row of type T, so rows can be filled
        /// without labels; each AdditionalInput row gives two entries.
        /// </summary>
        List<Element> RowEntries<T>() =>
            Phone.Items.Where(i => i.Element is BorderlessEntry && i.Element.BindingContext is T).Select(i => i.Element).ToList();

        /// <summary>
        /// Each case leaves one mandatory field empty or blank; a container number of a single
        /// space also counts as missing.
        /// </summary>
        [Theory]
        [InlineData("", "12", "Rahmen")]
        [InlineData("Stahlbau Nord", " ", "Rahmen")]
        [InlineData("Stahlbau Nord", "12", "")]
        public void CreateContainerWithoutMandatoryFieldsStoresNothing(string company, string containerNumber, string componentName)
        {
            StartLicensed();
            Tap("Stahl");
            Tap("Neuen Behälter anlegen");
            Type("Firma/OEM*", company);
            Type("Behälter Nummer*", containerNumber);
            Type("Bauteilbezeichnung*", componentName);

            Tap("SICHERN");

            // The create page stays open and nothing is stored.
            ExpectAlert("Please enter mandatory fields");
            Answer("Ok");
            Assert.IsType<CreateSteelPage>(Phone.TopPage);
            Assert.Empty(StoredSteels());
        }

        [Fact]
        public void EditContainerUpdatesTheStoredRecord()
        {
            StartLicensed();
            // Saves again with a captured image, so the edit can be shown to keep it.
            var steel = Store("Rahmen", "12");
            steel.IsCaptured = true;
            steel.ImageBase64String = Convert.ToBase64String(new byte[] { 1, 2, 3 });
            Stored(() => App.Database.SaveSteelAsync(steel));
            Tap("Stahl");
            Tap("Rahmen 12");

            Tap("Daten ändern");

            Assert.IsType<CreateSteelPage>(Phone.TopPage);
            Assert.Contains("Firma/OEM* = Stahlbau Nord", Screen);
            // The form reloads the stored rows: entry 1 is the right-hand text of the first input
            // row.
            Assert.Equal("4711", ((Entry)RowEntries<AdditionalInput>()[1]).Text);
            Assert.Equal("0170 555", ((Entry)RowEntries<AdditionalPhone>()[0]).Text);
            Assert.NotNull(TopContext<CreateSteelViewModel>().SteelImageSource);
            Type("Firma/OEM*", "Stahlbau Süd");
            // Cancelling a replacement photo reports an error and must keep the existing image.
            CancelPhoto("picture");
            ExpectPhotoError("picture");
            Tap("SICHERN");
            Answer("Ok");

            var stored = Assert.Single(StoredSteels());
            // The unchanged Id shows an update, not a second record; AQID is the base64 of the
            // bytes 1, 2, 3 set above.
            Assert.Equal((steel.Id, "Stahlbau Süd", true, "AQID"), (stored.Id, stored.Company, stored.IsCaptured, stored.ImageBase64String));
            Assert.Equal("Boden", Assert.Single(JsonConvert.DeserializeObject<List<AdditionalInput>>(stored.AdditionalInputsJson)).LeftText);
        }

        [Fact]
        public void EditContainerStoredWithoutRowsOpensWithEmptyRows()
        {
            StartLicensed();
            // Stores a container with no row or phone JSON at all.
            Stored(() => App.Database.SaveSteelAsync(new SteelDetail { Company = "Stahlbau Nord", ContainerNumber = "12", ComponentName = "Rahmen", IsCaptured = true, ImageBase64String = "AQID" }));
            Tap("Stahl");
            Tap("Rahmen 12");

            Tap("Daten ändern");

            Assert.NotNull(TopContext<CreateSteelViewModel>().SteelImageSource);
            Tap("SICHERN");
            Answer("Ok");
            var stored = Assert.Single(StoredSteels());
            // Saving writes empty JSON arrays for the rows that never existed.
            Assert.Equal(("[]", "[]"), (stored.AdditionalInputsJson, stored.AdditionalTelephonesJson));
        }

        [Fact]
        public void PoppingToAPageOnTheStackReturnsToItAndToTheTopPageStays()
        {
            StartLicensed();
            Store("Rahmen", "12");
            Tap("Stahl");
            Tap("Rahmen 12");

            // Pops back to a page resolved from IocHelper; Settle lets navigation finish before
            // the top page is checked.
            App.NavigationManager.PopToPageAsync(IocHelper.Resolve<SteelDetailHomePage>());
            Phone.Settle();
            Assert.IsType<SteelDetailHomePage>(Phone.TopPage);

            Tap("Neues Protokoll erstellen");
            // Popping to SteelHomePage leaves only the start page and SteelHomePage, so the stack
            // holds two pages.
            App.NavigationManager.PopToPageAsync(IocHelper.Resolve<SteelHomePage>());
            Phone.Settle();
            Assert.IsType<SteelHomePage>(Phone.TopPage);
            Assert.Equal(2, Phone.TopPage.Navigation.NavigationStack.Count);
        }

        [Fact]
        public void ContainerDetailDeletesProtocolsAndTheContainer()
        {
            StartLicensed();
            Store("Rahmen", "12",
                new SteelProtocol { Status = "Prototype", PdfName = "Protokoll_A" },
                new SteelProtocol { Status = "Serienabnahme", PdfName = "Protokoll_B" });
            Tap("Stahl");
            Tap("Rahmen 12");
            Assert.Contains("Protokoll_A", Screen);

            // No confirmation is answered for a protocol; the tap rewrites SteelProtocolsJson with
            // only the remaining protocol.
            Tap("trash", 0);
            Phone.Settle();

            Assert.DoesNotContain("Protokoll_A", Screen);
            Assert.Contains("Protokoll_B", Screen);
            var protocol = Assert.Single(JsonConvert.DeserializeObject<List<SteelProtocol>>(Assert.Single(StoredSteels()).SteelProtocolsJson));
            Assert.Equal("Protokoll_B", protocol.PdfName);

            // Cancel keeps the container. Yes deletes it and returns to the now empty list.
            Tap("Projekt löschen");
            ExpectAlert("Are you sure you want to delete?");
            Answer("Cancel");
            Assert.Single(StoredSteels());

            Tap("Projekt löschen");
            Answer("Yes");
            Assert.Empty(StoredSteels());
            Assert.IsType<SteelHomePage>(Phone.TopPage);
            Assert.Contains("No records", Screen);
        }

        [Fact]
        public void SearchFiltersContainersByName()
        {
            StartLicensed();
            Store("Rahmen", "12");
            Store("Deckel", "7");
            Tap("Search");
            Assert.IsType<SearchPage>(Phone.TopPage);
            Assert.Contains("Rahmen 12", Screen);
            Assert.Contains("Deckel 7", Screen);

            // The key matches part of the name, so Rah keeps Rahmen 12 and hides Deckel 7.
            Type("Provide search key", "Rah");
            Assert.Contains("Rahmen 12", Screen);
            Assert.DoesNotContain("Deckel 7", Screen);

            Type("Provide search key", "");
            Assert.Contains("Deckel 7", Screen);

            Tap("Deckel 7");
            Assert.IsType<SteelDetailHomePage>(Phone.TopPage);
        }
    }
}
