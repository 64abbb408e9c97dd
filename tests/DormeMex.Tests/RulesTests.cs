// Tests of the rules 008_DormeMex's jobs rest on: the bounds of the settings and data-range boxes, workspace data
// without a version entry, and the layout's persistence through the registry settings provider.
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using DormeMex.Common;
using DormeMex.Persist;
using DormeMex.windows.DataRange;
using DormeMex.windows.PortfolioSettings;
using Xunit;

namespace DormeMex.Tests
{
	public class RulesTests
	{
		public RulesTests()
		{
			// The boxes are filled with strings such as "0.5", so the current culture is fixed to
			// invariant to keep the dot as the decimal separator under culture-dependent parsing,
			// whatever the machine's locale.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// Puts text into a validating box and reports whether its Validate accepts it; a
		/// VerifyingException means rejected, and any other exception propagates and fails the
		/// test.
		/// </summary>
		static bool Passes(TextBox box, string text)
		{
			box.Text = text;
			try
			{
				// Type.EmptyTypes picks the parameterless Validate overload; an exception thrown
				// inside it arrives wrapped in a TargetInvocationException, which is why the catch
				// filters on the inner exception.
				box.GetType().GetMethod("Validate", Type.EmptyTypes).Invoke(box, null);
				return true;
			}
			catch (System.Reflection.TargetInvocationException e) when (e.InnerException is VerifyingException)
			{
				return false;
			}
		}

		[Fact]
		public void ValidatingBoxes_AcceptOnlyTheirBounds()
		{
			var total = new TotalPositionSize();
			Assert.False(Passes(total, ""));
			Assert.False(Passes(total, "0"));
			Assert.True(Passes(total, "0.5"));
			Assert.True(Passes(total, "100"));
			Assert.False(Passes(total, "100.5"));

			var position = new PositionSize();
			// The context box holds 40, so 40 passes and 40.5 fails: the other box's value acts as
			// the bound here.
			position.SetContextControl(new TextBox { Text = "40" });
			Assert.True(Passes(position, "40"));
			Assert.False(Passes(position, "40.5"));

			var capital = new InitialPortfolioCapital();
			Assert.True(Passes(capital, "1000000000000"));
			Assert.False(Passes(capital, "1000000000001"));
			Assert.False(Passes(capital, "0"));

			var margin = new MarginValue();
			Assert.True(Passes(margin, "0"));
			Assert.False(Passes(margin, "101"));
			// Once disabled, the margin box accepts even empty text.
			margin.Enabled = false;
			Assert.True(Passes(margin, ""));

			var absolute = new AbsoluteMaxPotentialLoss();
			Assert.True(Passes(absolute, "0.001"));
			Assert.False(Passes(absolute, "0.0009"));

			var relative = new MaxPotentialLoss();
			Assert.False(Passes(relative, "0"));
			Assert.True(Passes(relative, "100"));

			var back = new TextBoxBackNumber();
			Assert.False(Passes(back, "0"));
			Assert.True(Passes(back, "100000"));
			Assert.False(Passes(back, "100001"));
		}

		/// <summary>Workspace data as written before it carried a version entry: the engine's bytes alone.</summary>
		[Serializable]
		sealed class UnversionedWorkspaceData : ISerializable
		{
			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				// SetType makes the formatter record the type as WorkspaceData, so deserializing
				// builds a WorkspaceData from an info holding only the "portfolioManager" entry.
				info.SetType(typeof(WorkspaceData));
				info.AddValue("portfolioManager", new byte[] { 1, 2, 3 });
			}
		}

		[Fact]
		public void WorkspaceData_WithoutVersionEntry_ReadsItsPortfolioBytes()
		{
			var formatter = new BinaryFormatter();
			var stream = new MemoryStream();
			formatter.Serialize(stream, new UnversionedWorkspaceData());
			stream.Position = 0;
			var data = (WorkspaceData)formatter.Deserialize(stream);
			Assert.Equal(new byte[] { 1, 2, 3 }, data.PortfolioManager);
			Assert.Null(data.Gui);
		}

		/// <summary>
		/// Routes this settings class's load and save through RegistrySettingsProvider.
		/// </summary>
		[SettingsProvider(typeof(RegistrySettingsProvider))]
		public class ProbeSettings : ApplicationSettingsBase
		{
			[UserScopedSetting]
			public string Value
			{
				get { return (string)this["Value"]; }
				set { this["Value"] = value; }
			}
		}

		[Fact]
		public void RegistrySettingsProvider_KeepsAValueForTheNextInstance()
		{
			string value = Guid.NewGuid().ToString();
			try
			{
				var first = new ProbeSettings();
				first.Value = value;
				first.Save();
				// A fresh instance has no cached value, so it reads what Save wrote through the
				// provider.
				Assert.Equal(value, new ProbeSettings().Value);
			}
			finally
			{
				// Runs even when an assertion fails; passing false keeps DeleteSubKeyTree from
				// throwing when the key does not exist.
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\AlviZo\" + typeof(ProbeSettings).FullName, false);
			}
		}
	}
}
