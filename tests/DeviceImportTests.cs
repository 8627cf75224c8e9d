/*
 * Saves a study file holding one left-limb device test, adds a right-limb test to it through the
 * same MemoryMapHelper calls the study service makes, saves it, then reopens the file and checks
 * that both tests and the new test's time are read back.
 */
using System;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.DataContracts;
using Xunit;

namespace DPNCheck.Tests
{
    public class DeviceImportTests
    {
        [Fact]
        public void DeviceTest_AddedToAPendingStudy_IsSavedInItsFile()
        {
            int end = 0;
            MemoryMap study = StudyFileTests.NewStudy(StudyFileTests.Usb(45, 3), ref end);
            study[0].Limb = (byte)Limb.Left;
            study.Save(false);
            // The calls of StudyServiceHelper.AddTestToExistingStudyAsync (its IApplicationService needs WPF types at run time).
            var helper = new MemoryMapHelper();
            MemoryMap map = helper.CreateMemoryMap(study.FilePath, true);
            ModelDevice model = ModelDevice.FirstGenerationDevice;
            end = 0;
            var at = new DateTime(2024, 5, 1, 10, 0, 0);
            helper.Add(map, StudyFileTests.Usb(50, 9), new PktClient { SerialNbr = "00000000" }, Limb.Right, at, ref model, ref end);
            helper.Save(map, true);

            helper.CreateMemoryMap(study.FilePath, false).GetReportTests(out PktTest left, out PktTest right);
            // 45 and 50 are the values passed to Usb for the left and right tests. The new test's
            // time is stored as Unix UTC time, so it is converted back to local time before it is
            // compared with at.
            Assert.Equal((45f, 50f, at), (left.PktSwResults.CV, right.PktSwResults.CV, UnixUtcTime.ToLocalTime(right.TestDateTime)));
        }
    }
}
