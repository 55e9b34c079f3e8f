// Stand-in for the game server's web API and content: bug reports are kept and written to the
// console; a password reset code is issued for an address, kept and written to the console in place
// of the e-mail, and the new password is kept once the code matches; the store images are the files
// of the content folder.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using garvoVo.Logic.Base.garvoVoApiCommands;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.FileProviders;

namespace GameServer
{
    /// <summary>A player's bug report: the text typed, the client's log and the game open then.</summary>
    public class BugReport
    {
        public Guid GameId { get; set; }
        public string GamePrefix { get; set; }
        public string Text { get; set; }
        public string Log { get; set; }
    }

    /// <summary>The web API at /api/ (a command's class name is its path) and the content at /content/.</summary>
    public class WebApi
    {
        public readonly ConcurrentQueue<BugReport> BugReports = new ConcurrentQueue<BugReport>();
        public readonly ConcurrentDictionary<string, string> ResetCodes = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentDictionary<string, string> Passwords = new ConcurrentDictionary<string, string>();

        public void Map(WebApplication app)
        {
            app.MapPost("/api/UploadLog", (BugReport report) => UploadLog(report));
            app.MapPost("/api/CreatePasswordResetTokenApiCommand", (CreatePasswordResetTokenApiCommand command) => CreateResetCode(command));
            app.MapPost("/api/ResetPasswordApiCommand", (ResetPasswordApiCommand command) => ResetPassword(command));
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "content")), RequestPath = "/content" });
        }

        public void UploadLog(BugReport report)
        {
            BugReports.Enqueue(report);
            Console.WriteLine("Bug report (" + report.GamePrefix + ", game " + report.GameId + "): " + report.Text);
        }

        public ResetPasswordApiReply CreateResetCode(CreatePasswordResetTokenApiCommand command)
        {
            string code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            ResetCodes[command.Email] = code;
            Console.WriteLine("Password reset code for " + command.Email + ": " + code);
            return new ResetPasswordApiReply { Done = true };
        }

        public ResetPasswordApiReply ResetPassword(ResetPasswordApiCommand command)
        {
            if (!ResetCodes.TryGetValue(command.Email, out string code) || code != command.Token)
            {
                return new ResetPasswordApiReply { Done = false, ResetPasswordError = "The code is wrong." };
            }
            ResetCodes.TryRemove(command.Email, out code);
            Passwords[command.Email] = command.NewPassword;
            return new ResetPasswordApiReply { Done = true };
        }
    }
}
