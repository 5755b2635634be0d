/*
 * Tests of the registry-backed settings in Globals: defaults written on a first start, policy
 * values taking precedence over per-user ones, and the free-space helper. EmptyUserKey resets the
 * per-user key and is also called by the post-processing tests.
 */
using System.IO;
using DR;
using Microsoft.Win32;
using Xunit;
using ZalroNo;

// Globals is static: no two tests may run at once
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalroNo.Tests
{
	public class SettingsStoreTests
	{
		const string UserKey = @"Software\Fabrikam Systems\RALTAVIO Call Recorder";
		const string PolicyKey = @"Software\Policies\Fabrikam Systems\RALTAVIO Call Recorder";

		// An emptied per-user key, as on a first start
		internal static void EmptyUserKey()
		{
			// The argument false means a missing key is no error. usingPolicy and firstRun are
			// reset too, so checkReg decides them anew.
			Registry.CurrentUser.DeleteSubKeyTree(UserKey, false);
			Globals.usingPolicy = false;
			Globals.firstRun = false;
			Globals.MyRegKey = Registry.CurrentUser.CreateSubKey(UserKey);
		}

		[Fact]
		public void CheckRegWritesDefaultsOnceAndKeepsSetValues()
		{
			EmptyUserKey();
			Globals.checkReg();
			Assert.True(Globals.firstRun);
			Assert.Equal("0", Globals.GetKey("AutoRecord"));
			Assert.Equal("5", Globals.GetKey("MinSpace"));
			Assert.Equal("B0CC0ns0l3", Dlib.base64Decode(Globals.GetKey("SettingsPassword")));

			Globals.SetKey("MinSpace", "12");
			// A second checkReg keeps the 12 set in between and does not put back the default 5.
			Globals.checkReg();
			Assert.Equal("12", Globals.GetKey("MinSpace"));
		}

		[Fact]
		public void PolicyValuesWinAndCannotBeChanged()
		{
			EmptyUserKey();
			using (RegistryKey policy = Registry.LocalMachine.CreateSubKey(PolicyKey))
			{
				policy.SetValue("AutoRecord", "1");
				policy.SetValue("Folder", "/policy/recordings/");
			}
			try
			{
				Globals.checkReg();
				Assert.True(Globals.usingPolicy);
				Assert.Equal("1", Globals.GetKey("AutoRecord"));
				// Under policy, GetKey still returns the policy folder after this SetKey.
				Globals.SetKey("Folder", "/elsewhere/");
				Assert.Equal("/policy/recordings/", Globals.GetKey("Folder"));
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(PolicyKey, false);
				EmptyUserKey();
			}
		}

		[Fact]
		public void FreeSpaceIsFoundOnlyForAReadyDrive()
		{
			Assert.True(Globals.GetTotalFreeSpace(Path.GetPathRoot(Path.GetTempPath())) > 0);
			// -1 is the answer for a name that is no ready drive.
			Assert.Equal(-1, Globals.GetTotalFreeSpace("no such drive"));
		}
	}
}
