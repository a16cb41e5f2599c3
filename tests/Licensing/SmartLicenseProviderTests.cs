using System;
using System.ComponentModel;
using System.IO;
using Braritor.Licensing.Client;
using Xunit;

namespace Braritor.Tests.Licensing
{
	[LicenseProvider(typeof(SmartLicenseProvider))]
	public class LicensedComponent
	{
	}

	public class SmartLicenseProviderTests
	{
		const string Guid1 = "9a1c7b52-1111-4c1e-8a52-0123456789ab";
		const string Guid2 = "9a1c7b52-2222-4c1e-8a52-0123456789ab";

		[Fact]
		public void ValidateRefusesWithoutLicenceFileAndWithFailingLicence()
		{
			string file = Path.ChangeExtension(typeof(LicensedComponent).Assembly.Location, ".licenses");
			File.Delete(file);
			Assert.ThrowsAny<Exception>(() => LicenseManager.Validate(typeof(LicensedComponent), new LicensedComponent()));

			LicenseFiles.Write(file, LicenseFiles.Licence(Guid1, "SERIAL", "<Feature tag=\"Runtime\"/>"));
			try
			{
				Assert.ThrowsAny<Exception>(() => LicenseManager.Validate(typeof(LicensedComponent), new LicensedComponent()));
				Assert.False(LicenseManager.IsValid(typeof(LicensedComponent), new LicensedComponent(), out License licence));
				Assert.Null(licence);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void ActiveTicketIsSerialAndFingerprintInTwoHalves()
		{
			string file = LicenseFiles.Write(LicenseFiles.NewPath(),
				LicenseFiles.Licence(Guid1, "SERIALNUMBER1"), LicenseFiles.Licence(Guid2, ""));

			string[] ticket = SmartLicenseProvider.GetActiveTicket(file, Guid1);

			string whole = "SERIALNUMBER1" + HardwareInfo.GetFingerprint();
			Assert.Equal(new[] { whole.Substring(0, whole.Length / 2), whole.Substring(whole.Length / 2) }, ticket);
			Assert.Equal(new[] { "", "" }, SmartLicenseProvider.GetActiveTicket(file, Guid2));
			Assert.Equal(new[] { "", "" }, SmartLicenseProvider.GetActiveTicket(file, "unknown"));
		}

		[Theory]
		[InlineData("")]
		[InlineData("AAAAA-BBBBB-CCCCC-DDDDD")]
		public void UnlockAndActivateRefuseWrongKeysAndLeaveTheFile(string key)
		{
			string file = LicenseFiles.Write(LicenseFiles.NewPath(),
				LicenseFiles.Licence(Guid1, "", "<Feature tag=\"Activation\" sequence=\"1\"/>"));
			string before = File.ReadAllText(file);

			Assert.False(SmartLicenseProvider.UnlockLicense(file, Guid1, key));
			Assert.False(SmartLicenseProvider.UnlockLicense(file, key));
			Assert.False(SmartLicenseProvider.ActiveLicense(file, Guid1, key));
			Assert.False(SmartLicenseProvider.ActiveLicense(file, key));
			Assert.False(SmartLicenseProvider.UnlockLicense(file, "unknown", key));

			Assert.Equal(before, File.ReadAllText(file));
		}

		[Fact]
		public void FailuresLeaveMessagesUntilCleared()
		{
			SmartLicenseProvider.ClearMessages();
			Assert.False(SmartLicenseProvider.UnlockLicense(LicenseFiles.NewPath() + "/missing", "key"));

			string[] messages = SmartLicenseProvider.GetAllMessages();
			Assert.NotEmpty(messages);
			Assert.Equal(messages[0], SmartLicenseProvider.PeekMessage());
			Assert.Contains("The licence file could not be loaded.", messages);

			SmartLicenseProvider.ClearMessages();
			Assert.Empty(SmartLicenseProvider.GetAllMessages());
		}
	}
}
