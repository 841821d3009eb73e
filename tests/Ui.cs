/*
 * Test helpers that open the main window on the calling thread and drive it synchronously. A
 * WinForms timer set up in Start closes every message box on each tick and runs the optional Tick
 * handlers. Those ticks only fire while this thread dispatches messages, for example inside Pump.
 * Private fields, controls and methods are reached by reflection using their names. Start and Stop
 * must be called in pairs around each test, which is why parallel runs are turned off for the
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VALTAVO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VALTAVO.Tests
{
	/// <summary>
	/// Drives the real main window on the test's own thread: pumps its messages, reaches its
	/// screens and controls, and answers the message boxes it shows, keeping their text.
	/// </summary>
	public static class Ui
	{
		/// <summary>
		/// Holds the text of every message box closed since the last Start, in the order they were
		/// closed.
		/// </summary>
		public static readonly List<string> Messages = new List<string>();
		public static event Action Tick;
		static System.Windows.Forms.Timer timer;

		/// <summary>
		/// The environment variable is set before the window is created and cleared again in Stop.
		/// Passing null leaves it unset.
		/// </summary>
		public static VALTAVOMain Start(string unitsOff = null)
		{
			Environment.SetEnvironmentVariable("LDV_UNITS_OFF", unitsOff);
			Messages.Clear();
			// Dropping the handlers left by an earlier test keeps them from firing against this
			// window.
			Tick = null;
			VALTAVOMain main = new VALTAVOMain();
			main.Show();
			timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += (s, e) => { CloseMessageBoxes(); Tick?.Invoke(); };
			timer.Start();
			return main;
		}

		public static void Stop(VALTAVOMain main)
		{
			if (!main.IsDisposed)
			{
				main.Close();
				// Gives the window up to 5 s to finish closing. The result of the wait is not
				// checked.
				Pump(() => main.IsDisposed, 5000);
			}
			timer.Stop();
			Environment.SetEnvironmentVariable("LDV_UNITS_OFF", null);
		}

		static void CloseMessageBoxes()
		{
			// The open forms are copied into a list first, because closing a form during the loop
			// would change Application.OpenForms.
			foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
			{
				if (form.GetType().Name != "MessageBoxForm")
					continue;
				Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
				form.Close();
			}
		}

		static IEnumerable<Form> Cast(this FormCollection forms)
		{
			foreach (Form form in forms)
				yield return form;
		}

		/// <summary>
		/// Polls done about every 5 ms and dispatches pending messages between polls. It returns
		/// true once done holds, or false after the time runs out.
		/// </summary>
		public static bool Pump(Func<bool> done, int milliseconds = 5000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!done())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				Thread.Sleep(5);
			}
			return true;
		}

		public static void Wait(int milliseconds)
		{
			// The condition never becomes true, so this always dispatches messages for the full
			// time.
			Pump(() => false, milliseconds);
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
		}

		public static T Find<T>(Control form, string name) where T : Control
		{
			// Searches nested child controls as well. It throws if no control has that name.
			return (T)form.Controls.Find(name, true)[0];
		}

		public static void Call(object owner, string method, params object[] args)
		{
			owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, args);
		}

		public static string Lamp(VALTAVOMain main, string unit)
		{
			// Reads the text of the label named "lamp_" plus the unit, taken from the form held in
			// the mMainMenu field.
			return Find<Label>(Field<Form>(main, "mMainMenu"), "lamp_" + unit).Text;
		}

		public static string[] Lines(ListBox list)
		{
			string[] lines = new string[list.Items.Count];
			list.Items.CopyTo(lines, 0);
			return lines;
		}
	}
}
