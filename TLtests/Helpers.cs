using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TLdata;
using TLftn;
using Xunit;

// Windows Forms runs on one thread at a time here.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TLtests
{
	static class Helpers
	{
		public static Composer NewComposer()
		{
			Composer composer = new Composer(new Material(), new Instrument());
			composer.setTempProtocol(new TempProtocol());
			return composer;
		}

		/// <summary>
		/// A measured curve made by the program's own first order model and instrument:
		/// temperature 300 to 500 K at beta K/s, 101 points.
		/// </summary>
		public static double[][] FirstOrderCurve(double E, double s, double n0, double beta)
		{
			TempData tempData = new TempData(new TempProtocol(true, beta, true, 300, 500));
			TLglow glow = new TLglow1OK(n0, E, s, tempData);
			Instrument instrument = new Instrument();
			double[] temps = new double[101], intensity = new double[101];
			for(int i = 0; i < 101; i++)
			{
				double t = i * tempData.getMeasureTime() / 100;
				temps[i] = tempData.getTemp(t);
				intensity[i] = instrument.getMeasVal(glow.getValue(t), temps[i]);
			}
			return new double[][] { temps, intensity };
		}

		public static GlowData Glow(Exposure exposure, double E, double beta)
		{
			double[][] curve = FirstOrderCurve(E, 1e12, 1e9, beta);
			return new GlowData(exposure, curve[0], curve[1], new TempProtocol(true, beta, true, 300, 500));
		}

		/// <summary>
		/// A composer holding one data set of a first order peak (E 1.0 eV) and one first order
		/// trap whose E is off by dE.
		/// </summary>
		public static Composer FittingComposer(double dE)
		{
			Composer composer = NewComposer();
			composer.addData(Glow(new Exposure(0), 1.0, 2));
			Trap trap = new Trap(KineticModel.O1K, 1.0 + dE);
			trap.param[1].val = 1e12;
			composer.addTrap(0, trap, new System.Collections.ArrayList { Exposure.getDefaultExpParameter() });
			return composer;
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
				.Invoke(target, args);
		}

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
				.GetValue(target);
		}

		/// <summary>
		/// Runs run; each form that opens meanwhile (a modal dialog or message box) is handed to
		/// answer, as a user would answer it.
		/// </summary>
		public static void Answering(Action run, Action<Form> answer)
		{
			HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				foreach(Form form in Application.OpenForms.Cast<Form>().ToList())
					if(!seen.Contains(form) && form.Visible)
					{
						seen.Add(form);
						// answered after the tick, so that a dialog it opens is answered too
						Form opened = form;
						opened.BeginInvoke((MethodInvoker)delegate { answer(opened); });
					}
			};
			timer.Start();
			try
			{
				run();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
		}

		public static void Press(Form form, string button)
		{
			((Button)form.Controls.Find(button, true)[0]).PerformClick();
		}

		/// <summary>
		/// Answers a file dialog with the file name.
		/// </summary>
		public static Action<Form> FileName(string path)
		{
			return form => {
				List<Control> all = All(form).ToList();
				all.First(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = path;
				((Button)all.First(c => c is Button && (c.Text == "Save" || c.Text == "Open"))).PerformClick();
			};
		}

		static IEnumerable<Control> All(Control control)
		{
			foreach(Control child in control.Controls)
			{
				yield return child;
				foreach(Control grandchild in All(child)) yield return grandchild;
			}
		}

		/// <summary>
		/// Answers a message box with OK, or presses the named button of any other form.
		/// </summary>
		public static Action<Form> OkOr(string button)
		{
			return form => {
				Control[] found = form.Controls.Find(button, true);
				if(found.Length > 0) ((Button)found[0]).PerformClick();
				else form.DialogResult = DialogResult.OK;
			};
		}
	}
}
