/*
 * Drives the two-page acceptance protocol for a steel container. Page one collects the status,
 * place, participants, date and five side photos, then stores a new protocol or updates an opened
 * one. Page two adds numbered logs and comments, accepted components, the result text and the
 * participants photo. Each test checks both the screen and what StoredProtocols reads back from
 * the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RackLog.Models;
using RackLog.ViewModels;
using RackLog.Views.Pages;
using Xunit;

namespace RackLog.Tests
{
    public class ProtocolTests : AppTest
    {
        /// <summary>
        /// Read again on each use; it is the file that ChoosePhoto makes the picker return.
        /// </summary>
        static string PhotoBase64 => Convert.ToBase64String(File.ReadAllBytes(Environment.GetEnvironmentVariable("RACKLOG_PHOTO")));

        [Fact]
        public void FirstPageStoresANewProtocolAndOpensPageTwo()
        {
            OpenContainer();
            Tap("Neues Protokoll erstellen");
            Assert.IsType<ProtocolFirstPage>(Phone.TopPage);
            // The Other * field appears only after Other is picked as the status.
            Assert.DoesNotContain("Other *", Screen);

            Pick("Prototype", "Other");
            Type("Other *", "Sonderabnahme");
            Type("Ort *", "Kiel");
            Type("Behälterlieferant", "Stahlbau Nord");
            Type("Ansprechpartner", "Herr Lange");
            TypeUnlabelled(0, "Teilnehmer: Lange, Muster");
            // The date picker is found by its current text, today's date in dd.MM.yyyy, and then
            // set through its item number.
            Phone.Execute($"date {Item(DateTime.Today.ToString("dd.MM.yyyy")).Number} 01.02.2027");
            Assert.Contains("Datum: 01.02.2027", Screen);
            ChoosePhoto();
            // Each of the five sides gets a camera photo, and its picture label appears once the
            // photo is captured.
            foreach (var side in new[] { "vorne", "rechts", "links", "hinten", "Iso" })
            {
                Tap($"camera ({side})");
                Answer("Open Camera");
                Assert.Contains($"picture ({side})", Screen);
            }
            // A cancelled pick and a failing pick on the front picture keep the photo already
            // taken, as the stored images below confirm.
            CancelPhoto("picture (vorne)");
            ExpectPhotoError("picture (vorne)");
            ChoosePhoto();
            Tap("WEITER");
            // Going back and pressing WEITER again must still leave exactly one stored protocol,
            // so the second save updates instead of adding.
            Phone.Execute("back");
            Tap("WEITER");

            Assert.IsType<ProtocolSecondPage>(Phone.TopPage);
            var protocol = Assert.Single(StoredProtocols());
            // The title comes from the container as component and number, Rahmen 12.
            Assert.Equal(("Other", "Sonderabnahme", "Kiel", "Stahlbau Nord", "Herr Lange", "Teilnehmer: Lange, Muster", "01.02.2027", "Rahmen 12"),
                (protocol.Status, protocol.OtherStatus, protocol.Place, protocol.ContainerBuilder, protocol.ContactPerson, protocol.Comments, protocol.TargetDate, protocol.Title));
            // With status Other, the typed Sonderabnahme takes the place of the status in the
            // name: RackLog_App_Protokoll_Sonderabnahme_12_Rahmen_01.02.2027.
            Assert.Equal("RackLog_App_Protokoll_Sonderabnahme_12_Rahmen_01.02.2027", protocol.PdfName);
            Assert.All(new[] { protocol.FrontImageBase64String, protocol.RightImageBase64String, protocol.LeftImageBase64String, protocol.BehindImageBase64String, protocol.LsoImageBase64String },
                image => Assert.Equal(PhotoBase64, image));
            Assert.True(protocol.IsFrontCaptured && protocol.IsRightCaptured && protocol.IsLeftCaptured && protocol.IsBehindCaptured && protocol.IsLsoCaptured);
        }

        /// <summary>
        /// The cases are: place missing; Other without its text; Serienabnahme, which is already
        /// stored; and Other with Sonder, which is also already stored. Each case must stay on page
        /// one with still two protocols.
        /// </summary>
        [Theory]
        [InlineData("Prototype", "", "", "Please enter the mandatory details")]
        [InlineData("Other", "", "Kiel", "Please enter the mandatory details")]
        [InlineData("Serienabnahme", "", "Kiel", "One record already exists for the status")]
        [InlineData("Other", "Sonder", "Kiel", "One record already exists for the status")]
        public void FirstPageRefusesMissingDetailsAndASecondProtocolOfAStatus(string status, string otherStatus, string place, string alert)
        {
            OpenContainer(new SteelProtocol { Status = "Serienabnahme", Place = "Kiel", PdfName = "Serie" },
                new SteelProtocol { Status = "Other", OtherStatus = "Sonder", Place = "Kiel", PdfName = "Sonder" });
            Tap("Neues Protokoll erstellen");
            Pick("Prototype", status);
            // Other * exists only for status Other, so it is typed only in that case.
            if (status == "Other")
                Type("Other *", otherStatus);
            Type("Ort *", place);

            Tap("WEITER");

            ExpectAlert(alert);
            Answer("Ok");
            Assert.IsType<ProtocolFirstPage>(Phone.TopPage);
            Assert.Equal(2, StoredProtocols().Count);
        }

        [Fact]
        public void AnOpenedProtocolContinuesUnderItsOwnStatus()
        {
            // An opened protocol shows its stored values; saving changes the edited place and
            // keeps the stored target date.
            OpenContainer(new SteelProtocol { Status = "Serienabnahme", Place = "Kiel", ContainerBuilder = "Stahlbau Nord", PdfName = "Serie", TargetDate = "01.02.2027" });
            Tap("Serie");
            Assert.Contains("Ort * = Kiel", Screen);
            Type("Ort *", "Hamburg");

            Tap("WEITER");

            Assert.IsType<ProtocolSecondPage>(Phone.TopPage);
            var protocol = Assert.Single(StoredProtocols());
            Assert.Equal(("Hamburg", "01.02.2027"), (protocol.Place, protocol.TargetDate));
        }

        [Fact]
        public void PageTwoAddsLogsAndCommentsAndNumbersThem()
        {
            OpenNewProtocolPageTwo();
            // Carriage returns are removed so the expected layout matches whatever line endings
            // the screen dump uses.
            Assert.Contains("=== Protokoll 2/2 ===\n[1] tap: < zurück\nRahmen 12", Screen.Replace("\r", ""));

            Tap("Protokollpunkt hinzu");
            Assert.IsType<AddLogPage>(Phone.TopPage);
            Assert.Contains(" = Erika Muster", Screen);
            TypeUnlabelled(0, "Rahmen");
            TypeUnlabelled(1, "Strebe richten");
            // Picking Behälterlieferant fills in the container builder from page one; Eingabe (>
            // Feld) then allows free text in the third field.
            Pick("Ersteller", "Behälterlieferant");
            Assert.Contains(" = Stahlbau Nord", Screen);
            Pick("Behälterlieferant", "Eingabe (> Feld)");
            TypeUnlabelled(2, "Herr Lange");
            Phone.Execute($"date {Item(DateTime.Today.ToString("dd.MM.yyyy")).Number} 15.03.2027");
            ChoosePhoto();
            Tap("camera");
            Answer("Open Gallery");
            Tap("SICHERN");

            Assert.IsType<ProtocolSecondPage>(Phone.TopPage);
            Assert.Contains("1. Rahmen", Screen);
            Assert.Contains("1.1 Strebe richten", Screen);
            var log = Assert.Single(Assert.Single(StoredProtocols()).ProtocolLogs);
            // The first log gets prefix 1 and its first comment gets 1.1.
            Assert.Equal(("Rahmen", "Eingabe (> Feld)", "Herr Lange", "15.03.2027", "1"), (log.Heading, log.ResponsibleType, log.Responsible, log.TargetDate, log.Prefix));
            var comment = Assert.Single(log.CommentsList);
            Assert.Equal(("Strebe richten", "1.1", true, PhotoBase64), (comment.Comments, comment.Prefix, comment.IsCaptured, comment.ImageBase64String));

            // Adding a sub point to log 1 gives 1.2, and a new log gets 2 with its comment 2.1.
            Tap("add (Unterpunkt hinzu)");
            TypeUnlabelled(1, "Naht prüfen");
            Tap("SICHERN");
            Tap("Protokollpunkt hinzu");
            TypeUnlabelled(0, "Boden");
            TypeUnlabelled(1, "Blech tauschen");
            Tap("SICHERN");
            Assert.Contains("1.2 Naht prüfen", Screen);
            Assert.Contains("2. Boden", Screen);
            Assert.Contains("2.1 Blech tauschen", Screen);

            // Editing a comment through its label keeps its photo when a later pick is cancelled
            // or fails, and it keeps the log's date.
            Tap("1.1 Strebe richten");
            Assert.Contains(" = Strebe richten", Screen);
            TypeUnlabelled(1, "Strebe links richten");
            var photo = PhotoBase64;
            CancelPhoto("picture");
            ExpectPhotoError("picture");
            Tap("SICHERN");
            Assert.Contains("1.1 Strebe links richten", Screen);
            log = StoredProtocols()[0].ProtocolLogs[0];
            Assert.Equal(new[] { "Strebe links richten", "Naht prüfen" }, log.CommentsList.Select(c => c.Comments));
            Assert.Equal(("15.03.2027", true, photo), (log.TargetDate, log.CommentsList[0].IsCaptured, log.CommentsList[0].ImageBase64String));
        }

        [Fact]
        public void DeletingCommentsClosesTheGapsAndDropsAnEmptyLog()
        {
            OpenNewProtocolPageTwo();
            foreach (var (heading, comment) in new[] { ("Rahmen", "Strebe richten"), ("Boden", "Blech tauschen") })
            {
                Tap("Protokollpunkt hinzu");
                TypeUnlabelled(0, heading);
                TypeUnlabelled(1, comment);
                Tap("SICHERN");
            }
            // Index 1 picks the second add button, so Kante entgraten becomes comment 2.2 under
            // Boden.
            Tap("add (Unterpunkt hinzu)", 1);
            TypeUnlabelled(1, "Kante entgraten");
            Tap("SICHERN");

            // Cancel keeps the comment. Deleting 2.1 renumbers 2.2 to 2.1. Deleting the only
            // comment of Rahmen removes that log and moves Boden to 1.
            Tap("trash (1.1 Strebe richten)");
            ExpectAlert("Are you sure you want to delete?");
            Answer("Cancel");
            Assert.Contains("1.1 Strebe richten", Screen);
            Tap("trash (2.1 Blech tauschen)");
            Answer("Yes");
            Assert.Contains("2.1 Kante entgraten", Screen);
            Tap("trash (1.1 Strebe richten)");
            Answer("Yes");

            // Rahmen 12 is the page title, so it is removed first; only a remaining log heading
            // Rahmen can then fail the check.
            Assert.DoesNotContain("Rahmen", Screen.Replace("Rahmen 12", ""));
            Assert.Contains("1. Boden", Screen);
            Assert.Contains("1.1 Kante entgraten", Screen);
            var log = Assert.Single(Assert.Single(StoredProtocols()).ProtocolLogs);
            Assert.Equal(("Boden", "1", "1.1"), (log.Heading, log.Prefix, Assert.Single(log.CommentsList).Prefix));
        }

        [Fact]
        public void AcceptedComponentsAreAddedTypedDeletedAndStored()
        {
            OpenNewProtocolPageTwo();
            Tap("verwendete Bauteile bei Abnahme");
            Assert.IsType<AcceptedComponentPage>(Phone.TopPage);

            // Two empty rows are added, the first is filled and the second is closed, so exactly
            // one component is stored.
            Tap("add");
            Tap("add");
            TypeUnlabelled(0, "Strebe");
            TypeUnlabelled(1, "4711");
            Tap("close", 1);
            Tap("SICHERN");
            ExpectAlert("Successfully saved");
            Answer("Ok");

            Assert.IsType<ProtocolSecondPage>(Phone.TopPage);
            var component = Assert.Single(Assert.Single(StoredProtocols()).AcceptedComponents);
            Assert.Equal(("Strebe", "4711"), (component.LeftText, component.RightText));
        }

        [Fact]
        public void ResultAndFurtherStepsAreStored()
        {
            OpenNewProtocolPageTwo();
            Tap("Ergebnis/weiteres Vorgehen");
            Assert.IsType<ResultOrProceedPage>(Phone.TopPage);
            Assert.Contains("Hinweise, Korrekturen  oder Ergänzungen sind innerhalb einer Woche", Screen);

            // ja and nein work as a pair: checking one unchecks the other.
            Tap("ja");
            Assert.Equal("ja [crosscheck]", Item("ja").Text);
            Tap("nein");
            Assert.Equal("ja [circleuncheck]", Item("ja").Text);
            Assert.Equal("nein [crosscheck]", Item("nein").Text);
            TypeUnlabelled(0, "Behälter in Ordnung");
            TypeUnlabelled(1, "Serie freigeben");
            Tap("SICHERN");

            Assert.IsType<ProtocolSecondPage>(Phone.TopPage);
            var protocol = Assert.Single(StoredProtocols());
            Assert.Equal((false, true, "Behälter in Ordnung", "Serie freigeben"),
                (protocol.IsContainerRemovedYes, protocol.IsContainerRemovedNo, protocol.ResultComments, protocol.ProceedComments));
            // The note text shown on the page is stored with the protocol as well.
            Assert.StartsWith("Hinweise, Korrekturen", protocol.NoteComments);
        }

        [Fact]
        public void ParticipantsPhotoAndPictureTypeAreStored()
        {
            OpenNewProtocolPageTwo();
            // The picture type and the participants photo are both stored without a separate save
            // step.
            Pick("Protokollpunkt / Bild getrennt", "Protokollpunkt / Bild zusammen");
            ChoosePhoto();

            Tap("Teilnehmerliste Abnahme");
            Answer("Open Camera");

            Assert.Equal("Teilnehmerliste Abnahme [captured]", Item("Teilnehmerliste").Text);
            var protocol = Assert.Single(StoredProtocols());
            Assert.Equal((true, PhotoBase64, "Protokollpunkt / Bild zusammen"), (protocol.IsParticipantsCaptured, protocol.ParticipantsImageBase64String, protocol.PdfPictureType));
            // A cancelled or failing pick leaves the participants photo flag set in the view
            // model.
            CancelPhoto("Teilnehmerliste Abnahme");
            ExpectPhotoError("Teilnehmerliste Abnahme");
            Assert.True(TopContext<ProtocolSecondViewModel>().SelectedProtocol.IsParticipantsCaptured);
        }
    }
}
