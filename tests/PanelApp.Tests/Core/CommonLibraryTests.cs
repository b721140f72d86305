/*
 * Checks the shared payload and security helpers on their own, without starting the core. The
 * tests cover encryption of an end-user login, MD5 checksums and the JSON names of the locations
 * payload.
 */
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using Lormenia.Capi.Mobile.Common.Model;
using Lormenia.Capi.Mobile.Common.Payloads;
using Lormenia.Capi.Mobile.Common.Utils;
using Lormenia.Panel.Mobile.Common.Payload;
using Newtonsoft.Json;
using Xunit;

namespace PanelApp.Tests.Core
{
    public class CommonLibraryTests
    {
        [Fact]
        public void EndUserLoginRoundTripsAndRejectsBadValues()
        {
            // The login goes to an encrypted string and back, and all three fields must survive.
            var encrypted = SecurityUtil.SerializeMobileEndUser(new MobileEndUser("ann", "secret", 7));
            var user = SecurityUtil.DeserializeMobileEndUser(encrypted);
            Assert.Equal(("ann", "secret", 7), (user.Username, user.Password, user.EndUserListId));

            // Replacing the last eight characters with other valid base64 must fail the decryption
            // check rather than yield a garbled user.
            var tampered = encrypted.Substring(0, encrypted.Length - 8) + "AAAAAAA=";
            Assert.Throws<SecurityException>(() => SecurityUtil.DeserializeMobileEndUser(tampered));
            Assert.Throws<SecurityException>(() => SecurityUtil.DeserializeMobileEndUser("not base64!"));
            // Empty input yields null rather than an exception.
            Assert.Null(SecurityUtil.DeserializeMobileEndUser(""));
        }

        [Fact]
        public void ChecksumsAreMd5InBase64AndKeyOrdered()
        {
            // The same expected hash comes from a string, from the UTF-8 bytes of an upload and
            // from a file holding the text, so the three routes agree on encoding.
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", SecurityUtil.CreateMd5Hash("abc"));
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", new MobileImageUpload { RawContent = Encoding.UTF8.GetBytes("abc") }.GenerateChecksum());
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", SecurityUtil.CreateMd5HashFromFile(file));

            // Builds interview data whose respondent values map each key to key + "-value".
            MobileUpdateInterviewData Data(params string[] keys)
            {
                var values = new Dictionary<string, string>();
                foreach (var key in keys) values[key] = key + "-value";
                return new MobileUpdateInterviewData { RespondentId = 1, ResponseId = 2, RespondentValues = values, ResponseValues = new Dictionary<string, string>(), ResponseControlValues = new Dictionary<string, string>() };
            }
            // Insertion order must not change the checksum, while a different key must.
            Assert.Equal(Data("a", "b").GenerateChecksum(), Data("b", "a").GenerateChecksum());
            Assert.NotEqual(Data("a", "b").GenerateChecksum(), Data("a", "c").GenerateChecksum());
        }

        [Fact]
        public void LocationPayloadReadsTheWireNames()
        {
            var payload = JsonConvert.DeserializeObject<LocationsSearchPayload>(
                "{\"MobileLocations\":[{\"LocId\":5,\"ListId\":2,\"Lat\":51.5,\"Lng\":-0.1,\"Radius\":200,\"Uuid\":null,\"SurveyId\":\"s1\",\"Major\":1,\"Minor\":2,\"Id\":\"x\"}]}");
            var location = Assert.Single(payload.MobileLocations);
            // Uuid is null on the wire, and Major and Minor are read but not checked here.
            Assert.Equal((5, 2, 51.5, -0.1, 200, "s1", "x"), (location.LocId, location.ListId, location.Lat, location.Lng, location.Radius, location.SurveyId, location.Id));
        }
    }
}
