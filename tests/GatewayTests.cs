using System;
using System.Linq;
using System.Text;
using BRATAZO.Dalie64PlugIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The device jobs of Dalie64Controller against the gateway stand-in over IP; a read and a write
    /// job also over the bus path.
    /// </summary>
    public class GatewayTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SynchronizeLinksAndPlansTheEcgsFoundOnTheDevice(bool ip)
        {
            using (var session = new Session(ip))
            {
                // Address 0 sits in group 0, 1 in group 1, 2 is a converter of type 2.
                session.SeedSync(0, 0x00, 0, 1, 0x00, 1, 2, 0x81, 2);
                ETSECG[] ecgs = session.Controller.ECGs;
                // ETS ECG 1 is put into group 1 so that it matches device address 1 and ends
                // Assigned.
                ecgs[1].GroupIndex = 1;

                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.Synchronize(connection, session);
                }

                DeviceECG[] devices = session.Controller.DeviceECGs;
                Assert.Equal(ETSECG.CommisioningFlag.Planned, ecgs[0].Flag);
                Assert.Equal(0, ecgs[0].TargetDeviceECG.GroupIndex);
                Assert.Equal(ETSECG.CommisioningFlag.Assigned, ecgs[1].Flag);
                Assert.Same(ecgs[1], devices[1].ETSECG);
                // The converter type 2 comes from the third value of the seed triple 2, 0x81, 2.
                Assert.Equal(2, devices[2].ConverterType);
                // The ETS project plans an ECG where the device has a converter.
                Assert.Null(ecgs[2].DeviceECG);
                Assert.Equal(32, ecgs[2].TargetDeviceECG.GroupIndex);
                // No device ECG was seeded at address 3, so ECG 3 stays Unassigned.
                Assert.Equal(ETSECG.CommisioningFlag.Unassigned, ecgs[3].Flag);
            }
        }

        [Fact]
        public void SynchronizeEtsPutsTheDevicesGroupsIntoTheEtsParameters()
        {
            using (var session = new Session(true))
            {
                // Seeds address 0 in group 2 and address 10 with the value 16; the assertions
                // expect the 16 to give GroupAssign.unused and no group.
                session.SeedSync(0, 0x00, 2, 10, 0x00, 16);
                using (IPDeviceConnection connection = (IPDeviceConnection)session.Connect())
                {
                    session.Controller.SynchronizeETS(connection, session);
                }

                ETSECG[] ecgs = session.Controller.ECGs;
                Assert.Equal(2, Session.Param(ecgs[0], "GroupAssign").Value);
                Assert.Contains(ecgs[0], session.Controller.Groups[2].ECGs);
                Assert.Equal((int)GroupAssign.unused, Session.Param(ecgs[10], "GroupAssign").Value);
                Assert.Null(ecgs[10].Group);
                // A present ECG is selected, a free address deselected.
                Assert.Equal(1, ecgs[10].ETSParameter.DeviceParameter.Value);
                Assert.Equal(0, ecgs[2].ETSParameter.DeviceParameter.Value);
            }
        }

        [Fact]
        public void DescriptionsAreWrittenToTheDeviceAndReadBack()
        {
            using (var session = new Session(true))
            {
                ETSECG ecg = session.Controller.ECGs[0];
                Group group = session.Controller.Groups[1];
                ecg.Description = "Kitchen";
                group.Description = "Hall";
                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.WriteDescription(connection, session);
                }
                // Table 204 holds the ASCII descriptions, with the entry for ECG index 0 at offset
                // 0, so the first 7 bytes spell "Kitchen".
                Assert.Equal("Kitchen", Encoding.ASCII.GetString(session.Gateway.Table(204), 0, 7));

                // Both descriptions are overwritten, so only ReadDescription can bring the
                // device's texts back.
                ecg.Description = "x";
                group.Description = "y";
                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.ReadDescription(connection, session);
                }

                Assert.Equal("Kitchen", Session.Param(ecg, "ECG1").Value);
                Assert.Equal("Hall", group.Description);
                // Objects 23 + 9 × (g − 1) to + 8 belong to group g, and Groups[1] is group 2, so
                // its objects are 32 through 40.
                Assert.All(session.Device.CommunicationObjects.Where(o => o.CommunicationObjectNumber >= 32 && o.CommunicationObjectNumber < 41),
                           o => Assert.Equal("Hall", o.Description));
            }
        }

        [Fact]
        public void RestoreWritesEverythingThatBackupReadsBack()
        {
            using (var session = new Session(true))
            {
                ETSECG ecg = session.Controller.ECGs[4];
                ecg.DevDescription = "Lamp";
                ecg.LampLifeTime = 300;
                ecg.MaxBurnin = 5;
                // 66051 is 0x010203, so its three low bytes all differ and a swapped or dropped
                // byte would change the value read back.
                ecg.Address = 66051;
                ecg.CurrentRunHour = 1234;
                ecg.DevGIndex = 3;
                session.Controller.Groups[2].DevDescription = "Corridor";
                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.Write(connection, session);
                }

                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.ReadAll(connection, session);
                }

                // The ECG is fetched again, so the assertions see what ReadAll left in the
                // controller rather than the object that was set up earlier.
                ecg = session.Controller.ECGs[4];
                Assert.Equal("Lamp", ecg.DevDescription);
                Assert.Equal(300, ecg.LampLifeTime);
                Assert.Equal(5, ecg.MaxBurnin);
                Assert.Equal(66051, ecg.Address);
                Assert.Equal(1234, ecg.CurrentRunHour);
                Assert.Equal(3, ecg.DevGIndex);
                Assert.Equal("Corridor", session.Controller.Groups[2].DevDescription);
            }
        }

        [Fact]
        public void ScenesAndEffectsAreDownloadedAndReadBack()
        {
            using (var session = new Session(true))
            {
                Scene scene = session.Controller.Scenes[1];
                scene.Description = "Evening";
                scene.DimmTimeSpan = TimeSpanEnum.TimeSpan30;
                scene.Items.Add(new SceneItem { Item = session.Controller.Groups[9], ItemValue = ItemValueEnum.Percent50 });
                scene.Items.Add(new SceneItem { Item = session.Controller.ECGs[20], ItemValue = ItemValueEnum.Percent100 });
                // Effect 3 follows three empty effects; effect 5 has more steps than a quarter of
                // the table.
                Effect later = session.Controller.Efx[3];
                later.Steps.Add(new EffectStep { Item = session.Controller.Groups[2], ItemValue = ItemValueEnum.Percent50, TimeSpan = TimeSpanEnum.TimeSpan20 });
                later.Steps.Add(new EffectStep { Item = new EffectDelay(), TimeSpan = TimeSpanEnum.TimeSpan100 });
                // Step i targets ECGs[i % 64]; the last step, 129, therefore targets ECGs[1],
                // which equals 65 % 64 in the assertion below.
                for (int i = 0; i < 130; i++)
                {
                    session.Controller.Efx[5].Steps.Add(new EffectStep { Item = session.Controller.ECGs[i % 64], ItemValue = ItemValueEnum.Percent100 });
                }

                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.WriteScenes(connection, session);
                    session.Controller.WriteEffects(connection, session);
                    session.Controller.ReadAll(connection, session);
                }

                scene = session.Controller.Scenes[1];
                Assert.Equal("Evening", scene.Description);
                Assert.Equal(TimeSpanEnum.TimeSpan30, scene.DimmTimeSpan);
                // Each item read back is compared as type name, index and value, so both a group
                // item and an ECG item must keep their kind.
                Assert.Equal(new[] { "Group:9:Percent50", "ETSECG:20:Percent100" },
                             scene.Items.Select(s => s.ItemType.Name + ":" + s.ItemIndex + ":" + s.ItemValue));
                later = session.Controller.Efx[3];
                Assert.Equal(2, later.Steps.Count);
                Assert.Same(session.Controller.Groups[2], later.Steps[0].Item);
                Assert.Equal(ItemValueEnum.Percent50, later.Steps[0].ItemValue);
                Assert.Equal(TimeSpanEnum.TimeSpan20, later.Steps[0].TimeSpan);
                Assert.IsType<EffectDelay>(later.Steps[1].Item);
                Assert.Equal(130, session.Controller.Efx[5].Steps.Count);
                Assert.Same(session.Controller.ECGs[65 % 64], session.Controller.Efx[5].Steps[129].Item);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CommissioningMovesTheDeviceEcgToItsPlannedAddress(bool ip)
        {
            using (var session = new Session(ip))
            {
                // Seeds a device ECG at address 7 in group 16; commissioning should move it to
                // address 0 with group 2 and free address 7.
                session.SeedSync(7, 0x00, 16);
                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.Synchronize(connection, session);
                    ETSECG ecg = session.Controller.ECGs[0];
                    ecg.GroupIndex = 2;
                    ecg.Description = "Desk";
                    // The plan is a new DeviceECG built from the one at address 7, not the linked
                    // instance.
                    ecg.TargetDeviceECG = new DeviceECG(session.Controller.DeviceECGs[7]);

                    session.Controller.Commissioning(connection, session);

                    // A successful commissioning clears the plan.
                    Assert.Null(ecg.TargetDeviceECG);
                }
                byte[] sync = session.Gateway.Table(202);
                Assert.Equal(new byte[] { 0x00, 2 }, sync.Take(2));
                // Address 7's two-byte entry starts at offset 2 × 7 = 14 and must end as 0xff,
                // 0xff.
                Assert.Equal(new byte[] { 0xff, 0xff }, sync.Skip(14).Take(2));
                Assert.Equal("Desk", Encoding.ASCII.GetString(session.Gateway.Table(204), 0, 4));
            }
        }

        [Fact]
        public void CommissioningFromAnEmptyAddressFailsAndKeepsThePlan()
        {
            using (var session = new Session(true))
            {
                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.Synchronize(connection, session);
                    ETSECG ecg = session.Controller.ECGs[0];
                    // Address 9 was never seeded, so the plan points at an empty address.
                    ecg.TargetDeviceECG = new DeviceECG(session.Controller.DeviceECGs[9]);

                    var failure = Assert.Throws<ArgumentException>(() => session.Controller.Commissioning(connection, session));

                    Assert.Equal("Com18Failed", failure.Message);
                    Assert.NotNull(ecg.TargetDeviceECG);
                }
                // The failed move leaves entry 0 of the sync table at 0xff.
                Assert.Equal(0xff, session.Gateway.Table(202)[0]);
            }
        }
    }
}
