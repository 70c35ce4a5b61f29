/*
 * Runs each WhatsAppMessage send against the local stub process, then checks what the stub printed
 * and whether a form opened. Send starts the stub on port 5081 with the given token and waits for
 * its first output line. It runs the send while a timer closes any open form, then kills the stub
 * and returns the rest of its output. A token other than the one the stub was started with makes
 * the stub refuse the send, so it prints nothing for it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SendWatsApp.Tests
{
    public class WhatsAppMessageTests
    {
        // Runs send against the stand-in started on App.config's Url with token, closing any message box it
        // shows; returns what the stand-in printed for the message.
        private static string Send(string token, Action send, out bool boxShown)
        {
            Process stub = Process.Start(new ProcessStartInfo("mono", "WhatsAppCloudStub.exe http://localhost:5081/ " + token)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            bool shown = false;
            try
            {
                // Blocks until the stub prints its Listening line, which it writes only after its
                // listener has started, so the send cannot reach the port before the stub is
                // ready.
                stub.StandardOutput.ReadLine();
                // A Windows Forms timer ticks only while this thread pumps messages, which a modal
                // message box does, so the tick can close a box that send would otherwise wait on.
                using (Timer timer = new Timer { Interval = 200 })
                {
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                        {
                            shown = true;
                            box.Close();
                        }
                    };
                    timer.Start();
                    send();
                }
            }
            finally
            {
                stub.Kill();
                stub.WaitForExit();
            }
            boxShown = shown;
            // This is read after the kill: the stub prints one line for each accepted message, so
            // a refused send leaves it empty.
            return stub.StandardOutput.ReadToEnd().Trim();
        }

        [Fact]
        public void SendSerialNo_SendsTheSerialTemplate()
        {
            bool boxShown;
            string received = Send("test-token", () => new WhatsAppMessage().SendSerialNo("SN-0001", "15550100001"), out boxShown);
            Assert.Equal("15550100001 send_serial: SN-0001", received);
            Assert.False(boxShown);
        }

        [Fact]
        public void SendSerialdata_SendsTheEightFieldsInOrder_EmptyAsNo()
        {
            bool boxShown;
            string received = Send("test-token", () => new WhatsAppMessage().SendSerialdata(
                "15550100002", "Ann Lee", "5550100", "", "1 Main St", "SN-0002", "ann", "Sales", "1200"), out boxShown);
            // The empty company argument is expected to arrive as the word No, in third place
            // among the eight texts.
            Assert.Equal("15550100002 new_reg: Ann Lee | 5550100 | No | 1 Main St | SN-0002 | ann | Sales | 1200", received);
            Assert.False(boxShown);
        }

        [Fact]
        public void RefusedSend_ShowsTheFailureBox()
        {
            bool boxShown;
            string received = Send("other-token", () => new WhatsAppMessage().SendSerialNo("SN-0003", "15550100003"), out boxShown);
            Assert.Equal("", received);
            Assert.True(boxShown);
        }
    }
}
