/*
 * UI tests that drive the quality-check screens on a simulated phone. They seed records straight
 * into App.Database with Store and read them back with StoredChecks, so each test can compare what
 * the screens show with what is persisted. Most tests start licensed with the quality-check
 * edition on, then move around by tapping labels and typing into placeholders, so these label
 * texts tie the tests to the views. Every metric row repeats the same result labels, so TapMetric
 * picks rows by position. Listing, deleting, saving, PDF export and search are each checked both
 * on screen and in the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PdfSharpCore.Pdf.IO;
using RackLog.Models;
using RackLog.ViewModels;
using RackLog.Views.Pages;
using Xamarin.Essentials;
using Xunit;

namespace RackLog.Tests
{
    public class QualityCheckTests : AppTest
    {
        /// <summary>
        /// Reads every stored check back; Stored waits for the asynchronous database call, so the
        /// assertions see the persisted state.
        /// </summary>
        static List<QualityCheck> StoredChecks() => Stored(() => App.Database.GetQualityChecksAsync());

        /// <summary>
        /// Seeds a check with one feature and one metric, serialised into FeatureListJson. List
        /// rows are titled from ReportType and SltContainerNumber, so Store("0815", "Serie") is
        /// shown as Abnahme Protokoll_Serie_0815.
        /// </summary>
        static void Store(string sltNumber, string reportType = "Prototyp") =>
            Stored(() => App.Database.SaveQualityCheckAsync(new QualityCheck
            {
                SltContainerNumber = sltNumber, ReportType = reportType, ReportDate = "03.04.2027",
                FeatureListJson = JsonConvert.SerializeObject(new[] { new Feature { FeatureName = "Grundgestell", MetricList = new() { new Metric { MetricName = "Schweißnähte" } } } })
            }));

        /// <summary>
        /// Starts with the quality-check edition and opens an empty check from its home page; the
        /// next test shows this check is built from the template.
        /// </summary>
        void OpenNewCheck()
        {
            StartLicensed(qualityCheckEdition: true);
            Tap("Detailliertes Abnahme Protokoll");
            Tap("Neues Detailliertes Abnahme Protokoll");
        }

        [Fact]
        public void ChecksListShowsTheStoredChecksAndDeletesAfterAsking()
        {
            StartLicensed(qualityCheckEdition: true);
            Tap("Detailliertes Abnahme Protokoll");
            Assert.IsType<QualityCheckHomePage>(Phone.TopPage);
            Assert.Contains("No records", Screen);
            // Leaves the home page so it is rebuilt from the database when reopened after the two
            // records are seeded.
            Phone.Execute("back");
            Store("4711");
            Store("0815", "Serie");
            Tap("Detailliertes Abnahme Protokoll");
            Assert.Contains("Abnahme Protokoll_Serie_0815", Screen);

            // The first confirmation is cancelled and both records must remain; the second is
            // answered Yes and removes only the tapped record.
            Tap("trash (Abnahme Protokoll_Prototyp_4711)");
            ExpectAlert("Are you sure you want to delete?");
            Answer("Cancel");
            Assert.Equal(2, StoredChecks().Count);
            Tap("trash (Abnahme Protokoll_Prototyp_4711)");
            Answer("Yes");

            Assert.DoesNotContain("Abnahme Protokoll_Prototyp_4711", Screen);
            Assert.Equal("0815", Assert.Single(StoredChecks()).SltContainerNumber);
            Tap("Abnahme Protokoll_Serie_0815");
            Assert.IsType<QualityCheckPage>(Phone.TopPage);
            Assert.Contains("SLT-Behälter Nr. * = 0815", Screen);
        }

        [Fact]
        public void NewCheckIsBuiltFromTheTemplate()
        {
            OpenNewCheck();

            Assert.IsType<QualityCheckPage>(Phone.TopPage);
            // Expected feature and metric names come from the same QualityCheck.json template, so
            // the test follows changes to the template instead of hard-coding names.
            var template = JsonConvert.DeserializeObject<QualityCheck>(JsonData.JsonDataHelper.GetJsonData("QualityCheck.json"));
            Assert.NotEmpty(template.FeatureList);
            foreach (var feature in template.FeatureList)
            {
                Assert.Contains(feature.FeatureName, Screen);
                Assert.All(feature.MetricList, metric => Assert.Contains(metric.MetricName, Screen));
            }
            // Every metric row starts unrated, so the number of unchecked i. O. buttons must equal
            // the total of MetricList counts over all features.
            Assert.Equal(template.FeatureList.Sum(f => f.MetricList.Count), Phone.Items.Count(i => i.Text == "i. O. [circleuncheck]"));
        }

        /// <summary>
        /// Taps a result (i. O., Nicht i. O., ...) in the index-th metric row.
        /// </summary>
        void TapMetric(string result, int index) =>
            Phone.Execute($"tap {Phone.Items.Where(i => i.Text.StartsWith(result + " [")).ElementAt(index).Number}");

        [Fact]
        public void MetricRowsToggleAsOneGroupAndCustomMetricsAreNamedAndDeleted()
        {
            OpenNewCheck();
            // Keeps the view model's live feature list, so taps on screen can be checked against
            // the bound Metric objects.
            var features = TopContext<QualityCheckViewModel>().FeatureList;
            // Metric 1 of the first feature is the second row on screen, which matches index 1
            // passed to TapMetric below.
            var metric = features[0].MetricList[1];

            // The four results act as one group: picking one clears the one before, and tapping
            // the selected result again (Nicht rel. twice) clears all four.
            TapMetric("i. O.", 1);
            Assert.True(metric.IsOk);
            TapMetric("Nicht i. O.", 1);
            Assert.Equal((false, true), (metric.IsOk, metric.IsNotOk));
            TapMetric("Nicht bewertbar", 1);
            Assert.Equal((false, true), (metric.IsNotOk, metric.IsNotAccessible));
            TapMetric("Nicht rel.", 1);
            Assert.Equal((false, true), (metric.IsNotAccessible, metric.IsNotRel));
            TapMetric("Nicht rel.", 1);
            Assert.False(metric.IsOk || metric.IsNotOk || metric.IsNotAccessible || metric.IsNotRel);
            // Once the flags are cleared, the button text carries circleuncheck again, so the icon
            // follows the flags.
            Assert.Equal("Nicht i. O. [circleuncheck]", Phone.Items.Where(i => i.Text.StartsWith("Nicht i. O.")).ElementAt(1).Text);
            Type("Bemerkung", "Naht nachschweißen", 1);
            Assert.Equal("Naht nachschweißen", metric.Comments);

            // Remembers the second feature's metric count, so deleting the custom metric can be
            // shown to restore it.
            var count = features[1].MetricList.Count;
            // Adds a metric to the second feature; it is appended last and flagged IsCustomMetric.
            Tap("add (Merkmal)", 1);
            var custom = features[1].MetricList.Last();
            Assert.True(custom.IsCustomMetric);
            Type("Merkmal =", "Rollen");
            Assert.Equal("Rollen", custom.CustomMetricName);
            // Answering No keeps the custom metric, and Yes removes it.
            Tap("trash");
            ExpectAlert("Are you sure you want to delete?");
            Answer("No");
            Assert.Contains(custom, features[1].MetricList);
            Tap("trash");
            Answer("Yes");
            Assert.Equal(count, features[1].MetricList.Count);
        }

        [Fact]
        public void CheckIsStoredWithEveryAnswerAndShownAgain()
        {
            OpenNewCheck();
            // Fills the header fields and picks Serie in place of the default Prototyp report
            // type.
            Type("SLT-Behälter Nr. *", "4711");
            Pick("Prototyp", "Serie");
            Type("Umgebaut durch", "Werk Nord");
            Type("Ort der Prüfung", "Kiel");
            Type("Ansprechpartner", "Herr Lange");
            // The date picker is found by its starting text, today's date in dd.MM.yyyy form, and
            // is set through the phone's date command.
            Phone.Execute($"date {Item(DateTime.Today.ToString("dd.MM.yyyy")).Number} 03.04.2027");
            Tap("München");
            Tap("Steyr");
            Type("anderes Werk", "Graz");
            // Supplies the photo that the camera and gallery answers below return; both A1 and A3
            // must end up captured.
            ChoosePhoto();
            Tap("camera (A1");
            Answer("Open Camera");
            // Two part-number rows are added and the second is closed, leaving one stored row.
            // Unlabelled entries are counted from the top, so 0 and 1 are that row's fields and 2
            // is the A4 comment.
            Tap("Sachnummer hinzu");
            Tap("Sachnummer hinzu");
            TypeUnlabelled(0, "Strebe");
            TypeUnlabelled(1, "4711-1");
            Tap("close", 1);
            Tap("camera (A3");
            Answer("Open Gallery");
            TypeUnlabelled(2, "Kante scharf");
            TapMetric("i. O.", 0);
            // Sets ja in the first yes/no pair and nein in the second; tapping mit Einschränkungen
            // must then clear that nein, because they share a group.
            Tap("ja", 0);
            Tap("nein", 1);
            Tap("mit Einschränkungen");
            Assert.Equal("nein [circleuncheck]", Item("nein", 1).Text);
            Type("am =", "01.05.2027");
            Type("mit =", "Herrn Lange");
            Tap("nicht vereinbart");
            TypeUnlabelled(3, "sonst gut");
            Tap("SICHERN");
            ExpectAlert("Successfully saved");
            Answer("Ok");

            Assert.IsType<QualityCheckHomePage>(Phone.TopPage);
            // Saving returns to the list and writes exactly one record. Nested lists are stored as
            // JSON strings and are deserialised here to compare them.
            var check = Assert.Single(StoredChecks());
            Assert.Equal(("4711", "Serie", "Werk Nord", "Kiel", "Herr Lange", "03.04.2027", "Graz"),
                (check.SltContainerNumber, check.ReportType, check.RebuiltBy, check.Place, check.ContactPerson, check.ReportDate, check.OtherFactory));
            Assert.Equal((true, false, false, true, true), (check.IsMunich, check.IsSalzgitter, check.IsKrakow, check.IsSteyr, check.IsOtherFactory));
            Assert.True(check.IsA1Captured && check.IsA3Captured && check.A1ImageBase64String != null && check.A3ImageBase64String != null);
            var part = Assert.Single(JsonConvert.DeserializeObject<List<AdditionalInput>>(check.A2PartNumberListJson));
            Assert.Equal(("Strebe", "4711-1"), (part.LeftText, part.RightText));
            Assert.Equal(("Kante scharf", "sonst gut"), (check.A4Comments, check.Comments));
            Assert.True(JsonConvert.DeserializeObject<List<Feature>>(check.FeatureListJson)[0].MetricList[0].IsOk);
            Assert.Equal(("Yes", "WithRestrictions"), (check.DefectFound, check.SampleAccepted));
            Assert.Equal(("01.05.2027", "Herrn Lange", true, true), (check.ResubmissionOn, check.ResubmissionWith, check.IsResubmissionFilled, check.IsResubmissionAgreed));

            Tap("Abnahme Protokoll_Serie_4711");
            Assert.Contains("Umgebaut durch = Werk Nord", Screen);
            // Reopening shows the saved values. A cancelled photo pick reports an error and must
            // not replace the image, as the A1 comparison after leaving shows.
            CancelPhoto("picture (A1");
            ExpectPhotoError("picture (A1");
            Assert.Equal("ja [crosscheck]", Item("ja", 0).Text);
            Assert.Equal("mit Einschränkungen [crosscheck]", Item("mit Einschränkungen").Text);
            // Leaving with back still stores the check, keeping the answers, the report date and
            // the first image.
            Phone.Execute("back");

            var reopened = Assert.Single(StoredChecks());
            Assert.Equal(("Yes", "WithRestrictions", "03.04.2027"), (reopened.DefectFound, reopened.SampleAccepted, reopened.ReportDate));
            Assert.Equal((true, check.A1ImageBase64String), (reopened.IsA1Captured, reopened.A1ImageBase64String));
        }

        [Fact]
        public void CheckWithoutSltNumberIsNeitherStoredNorPrinted()
        {
            OpenNewCheck();
            Type("Ort der Prüfung", "Kiel");

            // PDF creation and sharing are both refused without an SLT number, and ZURÜCK then
            // leaves without writing a record.
            Tap("pdf Protokoll erstellen");
            ExpectAlert("Please enter SLT number");
            Answer("Ok");
            Tap("teilen / versenden");
            ExpectAlert("Please enter SLT number");
            Answer("Ok");
            Tap("ZURÜCK");

            Assert.IsType<QualityCheckHomePage>(Phone.TopPage);
            Assert.Empty(StoredChecks());
        }

        [Fact]
        public void CheckPdfIsSavedOpenedAndShared()
        {
            OpenNewCheck();
            Type("SLT-Behälter Nr. *", "4711");
            TapMetric("i. O.", 0);

            Tap("pdf Protokoll erstellen");

            // The file name joins report type and SLT number; a new check keeps the default
            // Prototyp type.
            var name = "RackLog_Abnahme_Protokoll_Prototyp_4711";
            var saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Documents", name + ".pdf");
            // The phone's console logs the opened file. The PDF lies under Documents in local
            // application data and must parse with at least one page; creating it also stores the
            // check.
            Assert.Contains($"[open] {saved}", Console.ToString());
            Assert.True(PdfReader.Open(saved, PdfDocumentOpenMode.Import).PageCount >= 1);
            Assert.Single(StoredChecks());

            Tap("teilen / versenden");
            // Sharing writes a copy to the cache directory, which must have the same page count as
            // the saved file.
            var shared = Path.Combine(FileSystem.CacheDirectory, name + ".pdf");
            Assert.Contains($"[share] \"{name}\": {shared}", Console.ToString());
            Assert.Equal(PdfReader.Open(saved, PdfDocumentOpenMode.Import).PageCount, PdfReader.Open(shared, PdfDocumentOpenMode.Import).PageCount);
        }

        [Fact]
        public void SearchListsAndFiltersChecks()
        {
            StartLicensed(qualityCheckEdition: true);
            Store("4711");
            Store("0815", "Serie");
            Tap("Search");
            Assert.Contains("Abnahme Protokoll_Prototyp_4711", Screen);
            Assert.Contains("Abnahme Protokoll_Serie_0815", Screen);

            // The key Serie hides the Prototyp record, and an empty key lists both again.
            Type("Provide search key", "Serie");
            Assert.DoesNotContain("Abnahme Protokoll_Prototyp_4711", Screen);
            Type("Provide search key", "");
            Assert.Contains("Abnahme Protokoll_Prototyp_4711", Screen);

            Tap("Abnahme Protokoll_Serie_0815");
            Assert.IsType<QualityCheckPage>(Phone.TopPage);
            // Opening a result loads that record into the page's view model.
            Assert.Equal("0815", TopContext<QualityCheckViewModel>().QualityCheck.SltContainerNumber);
        }
    }
}
