using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IRDABeamer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IRDABeamer.Tests
{
	/// <summary>
	/// Each test gets its own valve stand-in, started from valve.txt with the changes the test asks
	/// for, and its own copy of the password file, as the program ships them.
	/// </summary>
	public abstract class ValveFixture : IDisposable
	{
		protected ValveStandIn.Valve valve;
		protected string folder;

		protected ValveFixture()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			folder = Path.Combine(Path.GetTempPath(), "irdabeamer-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sense.spw"), Path.Combine(folder, "sense.spw"));
			Utility.strPWordFile = Path.Combine(folder, "sense.spw");
			StartValve();
		}

		public void Dispose()
		{
			// no Close: a screen with changes would ask to save them
			foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
				form.Dispose();
			valve.Stop();
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Starts a valve whose memory is valve.txt with lines replaced: each change is a read
		/// command and its new answer, or a read command alone to leave that block out.
		/// </summary>
		protected void StartValve(params string[] changes)
		{
			if (valve != null)
				valve.Stop();
			string[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "valve.txt"));
			foreach (string change in changes)
			{
				for (int i = 0; i < lines.Length; i++)
				{
					if (lines[i].StartsWith(change.Substring(0, 3)))
						lines[i] = change.Length > 3 ? change : "";
				}
			}
			string data = Path.Combine(folder, "valve.txt");
			File.WriteAllLines(data, lines);
			valve = new ValveStandIn.Valve(data);
			Environment.SetEnvironmentVariable("IRDA_PORT", valve.Start(0).ToString());
		}

		/// <summary>
		/// What the valve now answers to a read, through the program's own link.
		/// </summary>
		protected static byte[] Fetch(byte block, byte command)
		{
			Form1 link = new Form1();
			byte[] data = link.fetchData(block, command);
			Assert.True(link.getSuccess());
			return data;
		}

		protected static T Get<T>(object form, string field)
		{
			return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		protected static void Click(object form, string button)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Get<Control>(form, button), new object[] { EventArgs.Empty });
		}

		/// <summary>
		/// Answers the next window opened modally, a message box or a dialog: hands it to look,
		/// then closes it with result. What it returns tells what the window said: a message box's
		/// text, a dialog's title; null while none has opened.
		/// </summary>
		protected static Func<string> Answer(DialogResult result, Action<Form> look = null)
		{
			string said = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// the window opened last is the one on top
				Form window = null;
				foreach (Form form in Application.OpenForms)
				{
					if (form.Modal)
						window = form;
				}
				if (window == null || said != null)
					return;
				timer.Stop();
				// Mono's message box keeps its text in a field of its own
				FieldInfo text = window.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				said = text == null ? window.Text : (string)text.GetValue(window);
				if (look != null)
					look(window);
				window.DialogResult = result;
			};
			timer.Start();
			return delegate { timer.Stop(); return said; };
		}

		/// <summary>
		/// Clicks a button that opens a screen as a dialog, and returns that screen, closed again.
		/// </summary>
		protected static Form Open(object form, string button)
		{
			Form seen = null;
			Func<string> said = Answer(DialogResult.Cancel, delegate(Form window) { seen = window; });
			Click(form, button);
			said();
			return seen;
		}

		/// <summary>
		/// Logs in and reads the valve through the main window, as a user does.
		/// </summary>
		protected Form1 ReadValve(string user, string password)
		{
			File.AppendAllText(Utility.strPWordFile, user.PadRight(30) + user + "\r\n");
			Form1 main = new Form1();
			Get<TextBox>(main, "txtUserID").Text = user;
			Get<TextBox>(main, "txtPassword").Text = password;
			Click(main, "btnEnter");
			Click(main, "btnRead");
			main.Show();
			Assert.Equal("OK", Get<TextBox>(main, "txtSending").Text);
			return main;
		}
	}
}
