using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Braritor.Licensing.Client;
using Braritor.Licensing.Client.Tools;
using Braritor.Tests.HyperDAL;
using Braritor.Tests.Licensing;
using Xunit;

namespace Braritor.Tests.Tools
{
	public class LicenseFormTests
	{
		/// <summary>
		/// The two GUIDs differ only in their second group, so the combo box order follows the
		/// order the licences were written.
		/// </summary>
		const string Guid1 = "5d0e4a11-1111-4c1e-8a52-0123456789ab";
		const string Guid2 = "5d0e4a11-2222-4c1e-8a52-0123456789ab";

		static T Field<T>(object form, string name)
		{
			return (T)Behind.Get(form, name);
		}

		static void Click(object form, Type type, string handler)
		{
			// Handlers are private instance methods, so they are called through reflection with
			// the form as sender.
			type.GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		/// <summary>
		/// Clicks the handler and closes each message box it shows; gives the boxes' texts.
		/// </summary>
		internal static List<string> ClickAnswering(object form, Type type, string handler)
		{
			var texts = new List<string>();
			// A WinForms timer still ticks inside a message box's modal loop, so it can close the
			// boxes the handler shows; without it the handler would wait for a user.
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				// The open forms are copied first because closing one changes
				// Application.OpenForms.
				foreach (Form open in Application.OpenForms.OfType<Form>().ToList())
					if (open.GetType().Name == "MessageBoxForm")
					{
						texts.Add((string)Behind.Get(open, "msgbox_text"));
						open.Close();
					}
			};
			timer.Start();
			Click(form, type, handler);
			timer.Stop();
			return texts;
		}

		static string OpenLicenceFile(LicenseForm form, string file)
		{
			Field<TextBox>(form, "tbLicenseFileName").Text = file;
			Click(form, typeof(LicenseForm), "BtnOpen_Click");
			return file;
		}

		[Fact]
		public void ConfigureListsLicencesAndShowsTheGroupedRequestCode()
		{
			string serial = "SERIALNUMBERSERIALNUMBERSERIALNUMBERSERIALNUMBER";
			string file = LicenseFiles.Write(LicenseFiles.NewPath(),
				LicenseFiles.Licence(Guid1, serial), LicenseFiles.Licence(Guid2, ""));
			using (var form = new LicenseForm())
			{
				OpenLicenceFile(form, file);
				ComboBox tickets = Field<ComboBox>(form, "cbTickets");
				Assert.Equal(new object[] { Guid1, Guid2 }, tickets.Items.Cast<object>().ToArray());

				tickets.SelectedIndex = 0;
				Click(form, typeof(LicenseForm), "BtnCreateLicense_Click");

				string[] ticket = SmartLicenseProvider.GetActiveTicket(file, Guid1);
				string code = Field<TextBox>(form, "tbActiveLicenseCode").Text;
				string[] groups = code.Split('-');
				// The request code has dash-separated groups of 6, 5, 5, 5, 5, 5 and 6 characters,
				// 37 in all, and the stored ticket begins with them.
				Assert.Equal(new[] { 6, 5, 5, 5, 5, 5, 6 }, Array.ConvertAll(groups, g => g.Length));
				Assert.StartsWith(string.Concat(groups), ticket[0]);
				Assert.StartsWith(string.Concat(Field<TextBox>(form, "tbActiveLicensePassword").Text.Split('-')), ticket[1]);
			}
		}

		[Fact]
		public void ConfigureTellsAnEmptyFileNameAndNoLicenceChosen()
		{
			using (var form = new LicenseForm())
			{
				Assert.Equal(new[] { "Please enter the name of a license file." }, ClickAnswering(form, typeof(LicenseForm), "BtnOpen_Click"));
				Assert.Equal(new[] { "Please choose a license." }, ClickAnswering(form, typeof(LicenseForm), "BtnCreateLicense_Click"));
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void LicenseAndDownloadRefuseWrongAndEmptyKeys(bool activation)
		{
			string file = LicenseFiles.Write(LicenseFiles.NewPath(),
				LicenseFiles.Licence(Guid1, "", "<Feature tag=\"Activation\" sequence=\"1\"/>"));
			string before = File.ReadAllText(file);
			using (var form = new LicenseKeyForm())
			{
				form.ApplyMode(activation);
				Assert.Equal(new[] { "Please choose a license." }, ClickAnswering(form, typeof(LicenseKeyForm), "BtnApply_Click"));

				OpenLicenceFile(form, file);
				Field<ComboBox>(form, "cbTickets").SelectedIndex = 0;
				Assert.Equal(new[] { "Please enter the key." }, ClickAnswering(form, typeof(LicenseKeyForm), "BtnApply_Click"));

				// The field is replaced by a box holding a key that does not fit the licence.
				Behind.Set(form, "tbKey", new TextBox { Text = "QQQQQ-WWWWW" });
				Assert.Equal(new[] { "The key does not fit the license." }, ClickAnswering(form, typeof(LicenseKeyForm), "BtnApply_Click"));
			}
			// Refused keys must leave the licence file unchanged.
			Assert.Equal(before, File.ReadAllText(file));
		}
	}
}
