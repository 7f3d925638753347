/*
 * Tests the settings dialog through the block it edits. ShowSettings blocks in a modal loop, so
 * Show starts a WinForms timer whose ticks run on that loop, find the open SettingsForm, set new
 * values and click a named button. Private controls are read by field name through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FilterSpace;
using FilterTemplate;
using Xunit;

public unsafe class DialogTests
{
	static T Control<T>(SettingsForm form, string name)
	{
		return (T)typeof(SettingsForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	// Moves the slider as a drag does: the value changes, then the Scroll event fires.
	static void Slide(SettingsForm form, int value)
	{
		var bar = Control<HScrollBar>(form, "HScrollBarIterations");
		bar.Value = value;
		// Setting Value raises no Scroll event, so OnScroll is invoked to raise it.
		typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, value) });
	}

	static bool Show(filtersettings* f, string button)
	{
		var timer = new Timer { Interval = 50 };
		timer.Tick += (s, e) =>
		{
			var form = Application.OpenForms.OfType<SettingsForm>().FirstOrDefault();
			if (form == null)
				return;
			// Stopped before acting so only one tick clicks; ticks before the form opens just
			// return.
			timer.Stop();
			Slide(form, -5);
			Control<CheckBox>(form, "CheckBoxAlternate").Checked = true;
			Control<Button>(form, button).PerformClick();
		};
		timer.Start();
		return ImageFilter.ShowSettings(f);
	}

	[Fact]
	public void ApplyKeepsTheNewValuesAndCancelLeavesTheBlock()
	{
		var f = new filtersettings { Iterations = 3, Alternating = 0 };
		Assert.False(Show(&f, "ButtonCancel"));
		Assert.Equal(3, f.Iterations);
		Assert.Equal(0, f.Alternating);
		Assert.True(Show(&f, "ButtonApply"));
		Assert.Equal(-5, f.Iterations);
		Assert.Equal(1, f.Alternating);
	}

	[Fact]
	public void FormLoadsAndWritesTheBlock()
	{
		var f = new filtersettings { Iterations = 3, Alternating = 1 };
		using (var form = new SettingsForm(&f))
		{
			// Iterations 3 puts the bar at 2 and -4 at -4; the label orders the passes by sign,
			// dilation first when positive, times |n|.
			Assert.Equal(2, Control<HScrollBar>(form, "HScrollBarIterations").Value);
			Assert.True(Control<CheckBox>(form, "CheckBoxAlternate").Checked);
			Assert.Equal("Váltakozó végrehajtás: (Kiterjedés->Erózió) X 3", Control<CheckBox>(form, "CheckBoxAlternate").Text);
		}
		Assert.Equal(3, f.Iterations);
		Assert.Equal(1, f.Alternating);

		f = new filtersettings { Iterations = -4, Alternating = 0 };
		using (var form = new SettingsForm(&f))
		{
			Assert.Equal(-4, Control<HScrollBar>(form, "HScrollBarIterations").Value);
			Assert.False(Control<CheckBox>(form, "CheckBoxAlternate").Checked);
			Assert.Equal("Váltakozó végrehajtás: (Erózió->Kiterjedés) X 4", Control<CheckBox>(form, "CheckBoxAlternate").Text);
		}
		Assert.Equal(-4, f.Iterations);

		// Constructing alone turns a zero block into 1, and 26 makes the constructor throw.
		f = new filtersettings();
		new SettingsForm(&f).Dispose();
		Assert.Equal(1, f.Iterations);

		f = new filtersettings { Iterations = 26 };
		// The lambda uses p because &f inside it would capture f, and a captured local cannot have
		// its address taken.
		filtersettings* p = &f;
		Assert.ThrowsAny<ArgumentException>(() => new SettingsForm(p));
	}
}
