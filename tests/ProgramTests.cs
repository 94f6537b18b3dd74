/*
 * xUnit tests drive Program.Run with command lines and compare the exact answer text, so changes
 * to Check's message format or Run's error handling show up here. They cover settings read back
 * after changes, start and stop, base serials, refused add and delete, refused connections and bad
 * input.
 */
using System;
using Xunit;

namespace VstLicenseManager.Tests
{
    /// <summary>
    /// The stand-ins keep their state for the process: one class, and each test sets what it reads.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void SettingsChangesAreReadBackAndBadPortsRefused()
        {
            Assert.Equal("ok", Program.Run("port 6000"));
            Assert.Equal("ok", Program.Run("mode slave"));
            Assert.Equal("ok", Program.Run("master host1 6001"));
            // 70000 parses as UInt32, so this refusal comes from the status and not from parsing.
            Assert.Equal("error: VstLicenseManagerDll_SetServerPort 1", Program.Run("port 70000"));
            // Refused at the port step, before the name is set.
            Assert.Equal("error: VstLicenseManagerDll_SetMasterPort 1", Program.Run("master host2 0"));
            // Still shows host1, which confirms Master sets the port first. Contains skips the
            // service line, which another test changes.
            Assert.Contains("server port: 6000\ndefault port: 8000\nmode: slave\nmaster: host1 6001\n", Program.Run("settings"));
        }

        [Fact]
        public void StartAndStopAreSeenInSettings()
        {
            Assert.Equal("ok", Program.Run("start"));
            Assert.EndsWith("service: running", Program.Run("settings"));
            Assert.Equal("ok", Program.Run("stop"));
            Assert.EndsWith("service: stopped", Program.Run("settings"));
        }

        [Fact]
        public void BaseSerialNumberIsThePartBeforeTheLastDash()
        {
            Assert.Equal("AB-12", Program.Run("base AB-12-3"));
            Assert.Equal("AB12", Program.Run("base AB12"));
        }

        [Fact]
        public void NoPasswordIsValidSoNothingIsStoredOrDeleted()
        {
            // StartsWith because the note ": invalid password, nothing stored" follows the status.
            Assert.StartsWith("error: VstLicenseManagerDll_ValidatePassword 1", Program.Run("add AB-12 12345"));
            Assert.StartsWith("error: VstLicenseManagerDll_ExtractOptionNumber 1", Program.Run("delete AB-12 12345"));
        }

        [Theory]
        [InlineData("serials")]
        [InlineData("passwords AB-12")]
        [InlineData("get AB-12 1")]
        [InlineData("clear AB-12")]
        public void ServerCommandsReportTheRefusal(String command)
        {
            // The connection is refused before any job runs, so each command gives the same
            // Connect error.
            Assert.Equal("error: afVstLicenseDll_Connect 1", Program.Run(command));
        }

        [Fact]
        public void BadInputGivesAnErrorAndTheCommands()
        {
            Assert.StartsWith("error: missing argument\ncommands:", Program.Run("get AB-12"));
            // "-1" overflows UInt32.Parse.
            Assert.Contains("\ncommands:", Program.Run("add AB-12 -1"));
            Assert.StartsWith("error: mode is master or slave\ncommands:", Program.Run("mode other"));
            Assert.StartsWith("commands:", Program.Run(""));
        }
    }
}
