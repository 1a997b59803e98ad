/*
 * Drives the settings form through its controls and checks what reaches the config file. Also
 * checks that each weekday flag in ScheduleConfig is read back for its own day only. Controls are
 * found by walking the control tree, or by a label's text inside a table layout.
 */
namespace HiraEFormUploader.Tests;

using System.Windows.Forms;
using Xunit;

public sealed class SettingsFormTests
{
    [Fact]
    public void SaveWritesTheEnteredValuesToTheConfigFile()
    {
        // Deleting the file makes Load return defaults, so the saved values can come only from the
        // form.
        File.Delete(AppPaths.ConfigFile);
        using var form = new SettingsForm(AppConfig.Load());
        form.Show();

        // The surrounding spaces are expected to be trimmed on save.
        Field(form, "요양기관기호").Text = " 12345678 ";
        Field(form, "기관명").Text = "멜레트라의원";
        Field(form, "기본 서식ID").Text = "FORM01";
        Field(form, "x-api-key").Text = " secret-key ";
        ((NumericUpDown)Field(form, "타임아웃(초)")).Value = 45;
        ((CheckBox)Field(form, "자동 실행")).Checked = true;
        ((CheckBox)All(form).First(c => c.Text == "화")).Checked = true;
        ((CheckBox)All(form).First(c => c.Text == "금")).Checked = true;
        ((DateTimePicker)Field(form, "실행 시간")).Value = DateTime.Today.AddHours(7).AddMinutes(30);
        ((Button)All(form).First(c => c.Text == "저장")).PerformClick();

        Assert.Equal(DialogResult.OK, form.DialogResult);
        var saved = AppConfig.Load();
        Assert.Equal(("12345678", "멜레트라의원", "FORM01", "secret-key", 45), (saved.InstitutionCode, saved.InstitutionName, saved.FormId, saved.ExternalApi.GetApiKey(), saved.ExternalApi.TimeoutSeconds));
        Assert.True(saved.Schedule.Enabled);
        // Days come out in enum order, Sunday first, so Tuesday precedes Friday.
        Assert.Equal([DayOfWeek.Tuesday, DayOfWeek.Friday], Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().Where(saved.Schedule.IsSelected));
        Assert.Equal((7, 30), (saved.Schedule.Hour, saved.Schedule.Minute));
    }

    [Fact]
    public void IsSelectedGivesEachDaysOwnFlag()
    {
        foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
        {
            var schedule = new ScheduleConfig();
            // Reflection relies on each flag property being named exactly as its DayOfWeek member.
            typeof(ScheduleConfig).GetProperty(day.ToString())!.SetValue(schedule, true);
            foreach (DayOfWeek other in Enum.GetValues(typeof(DayOfWeek)))
            {
                Assert.Equal(other == day, schedule.IsSelected(other));
            }
        }
    }

    /// <summary>
    /// Walks depth-first, yielding each control before its descendants.
    /// </summary>
    private static IEnumerable<Control> All(Control root) =>
        root.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));

    private static Control Field(Control root, string label)
    {
        var labelControl = All(root).First(c => c is Label && c.Text == label);
        // The label must sit directly in a TableLayoutPanel, with its input in column 1 of the
        // same row; otherwise the cast fails or null comes back.
        var table = (TableLayoutPanel)labelControl.Parent;
        return table.GetControlFromPosition(1, table.GetRow(labelControl));
    }
}
