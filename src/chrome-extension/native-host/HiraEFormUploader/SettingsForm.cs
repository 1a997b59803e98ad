/*
 * Modal settings dialog that edits a shared AppConfig in place. The constructor builds three tab
 * pages of label-and-control rows plus a Save/Cancel bar, then LoadValues copies the config into
 * the controls. Save runs ApplyValues to copy the controls back, rejects an enabled schedule with
 * no weekday, and only then persists the config and sets DialogResult.OK. Cancel only sets
 * DialogResult.Cancel.
 */
namespace HiraEFormUploader;

internal sealed class SettingsForm : Form
{
    private readonly AppConfig _config;
    private readonly TextBox _institutionCode = new();
    private readonly TextBox _institutionName = new();
    private readonly TextBox _formId = new();
    private readonly TextBox _apiKey = new() { UseSystemPasswordChar = true };
    private readonly NumericUpDown _timeout = new() { Minimum = 3, Maximum = 300 };
    private readonly CheckBox _scheduleEnabled = new() { Text = "매주 자동 실행 사용" };
    private readonly CheckBox _mon = new() { Text = "월", AutoSize = true };
    private readonly CheckBox _tue = new() { Text = "화", AutoSize = true };
    private readonly CheckBox _wed = new() { Text = "수", AutoSize = true };
    private readonly CheckBox _thu = new() { Text = "목", AutoSize = true };
    private readonly CheckBox _fri = new() { Text = "금", AutoSize = true };
    private readonly CheckBox _sat = new() { Text = "토", AutoSize = true };
    private readonly CheckBox _sun = new() { Text = "일", AutoSize = true };
    private readonly DateTimePicker _scheduleTime = new()
    {
        Format = DateTimePickerFormat.Custom,
        CustomFormat = "HH:mm",
        ShowUpDown = true,
        Width = 100,
    };

    public SettingsForm(AppConfig config)
    {
        _config = config;
        Text = "HIRA 업로더 설정";
        Width = 850;
        Height = 560;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = false;
        MaximizeBox = false;

        var tabs = new TabControl { Dock = DockStyle.Fill };
        tabs.TabPages.Add(CreateHiraTab());
        tabs.TabPages.Add(CreateApiTab());
        tabs.TabPages.Add(CreateScheduleTab());

        var buttonPanel = new FlowLayoutPanel
        {
            Dock = DockStyle.Bottom,
            Height = 86,
            FlowDirection = FlowDirection.RightToLeft,
            WrapContents = false,
            Padding = new Padding(12, 12, 12, 24),
            AutoSize = false,
        };

        var saveButton = new Button { Text = "저장", Width = 100, Height = 44, Margin = new Padding(8, 2, 0, 0) };
        saveButton.Click += (_, _) => SaveAndClose();

        var cancelButton = new Button { Text = "취소", Width = 100, Height = 44, Margin = new Padding(8, 2, 0, 0) };
        // Setting DialogResult on a form shown with ShowDialog closes it; this path never calls
        // ApplyValues.
        cancelButton.Click += (_, _) => DialogResult = DialogResult.Cancel;

        // With RightToLeft flow the first control added sits rightmost, so Cancel appears at the
        // right edge with Save to its left.
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Controls.Add(saveButton);

        // The Fill-docked tabs are added before the bottom-docked panel; WinForms docks
        // later-added controls first, so the panel takes its 86 pixels and the tabs fill what
        // remains.
        Controls.Add(tabs);
        Controls.Add(buttonPanel);
        LoadValues();
    }

    private TabPage CreateHiraTab()
    {
        var page = new TabPage("HIRA e-Form Agent");
        var table = NewTable();
        AddRow(table, "요양기관기호", _institutionCode);
        AddRow(table, "기관명", _institutionName);
        AddRow(table, "기본 서식ID", _formId);
        page.Controls.Add(table);
        return page;
    }

    private TabPage CreateApiTab()
    {
        var page = new TabPage("Melletra 환자 API");
        var table = NewTable();
        AddRow(table, "x-api-key", _apiKey);
        AddRow(table, "타임아웃(초)", _timeout);
        page.Controls.Add(table);
        return page;
    }

    private TabPage CreateScheduleTab()
    {
        var page = new TabPage("자동 실행 스케줄");
        var table = NewTable();
        AddRow(table, "자동 실행", _scheduleEnabled);
        var weekdays = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
        weekdays.Controls.AddRange([_mon, _tue, _wed, _thu, _fri, _sat, _sun]);
        AddRow(table, "실행 요일", weekdays);
        AddRow(table, "실행 시간", _scheduleTime);
        var note = new Label
        {
            Text = "같은 날짜에는 한 번만 실행됩니다.",
            AutoSize = true,
            MaximumSize = new Size(620, 0),
        };
        AddRow(table, "안내", note);
        page.Controls.Add(table);
        return page;
    }

    private static TableLayoutPanel NewTable()
    {
        var table = new TableLayoutPanel
        {
            Dock = DockStyle.Top,
            ColumnCount = 2,
            Padding = new Padding(14),
            AutoSize = true,
        };
        // GrowAndShrink makes the table height follow its rows; the first column is a fixed 160
        // pixels for labels and the second takes all remaining width.
        table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        return table;
    }

    private static void AddRow(TableLayoutPanel table, string label, Control control)
    {
        // RowCount++ yields the old count as the new row's index: on an empty table the first row
        // is 0 and RowCount becomes 1.
        var row = table.RowCount++;
        table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        table.Controls.Add(new Label
        {
            Text = label,
            AutoSize = true,
            Anchor = AnchorStyles.Left,
            Padding = new Padding(0, 7, 12, 0),
        }, 0, row);
        control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        control.Margin = new Padding(3, 5, 3, 5);
        if (control is TextBox textBox)
        {
            // Text boxes get a starting width of 600; the Left and Right anchor then stretches
            // them with the column.
            textBox.Width = 600;
        }
        table.Controls.Add(control, 1, row);
    }

    private void LoadValues()
    {
        _institutionCode.Text = _config.InstitutionCode;
        _institutionName.Text = _config.InstitutionName;
        _formId.Text = _config.FormId;
        _apiKey.Text = _config.ExternalApi.GetApiKey();
        // NumericUpDown.Value throws outside Minimum and Maximum, so the stored timeout is clamped
        // first: 0 shows as 3 and 600 as 300.
        _timeout.Value = Math.Clamp(_config.ExternalApi.TimeoutSeconds, _timeout.Minimum, _timeout.Maximum);
        _scheduleEnabled.Checked = _config.Schedule.Enabled;
        _mon.Checked = _config.Schedule.Monday;
        _tue.Checked = _config.Schedule.Tuesday;
        _wed.Checked = _config.Schedule.Wednesday;
        _thu.Checked = _config.Schedule.Thursday;
        _fri.Checked = _config.Schedule.Friday;
        _sat.Checked = _config.Schedule.Saturday;
        _sun.Checked = _config.Schedule.Sunday;
        // The date part only fills the picker; Hour 9 and Minute 30 show as 09:30, and ApplyValues
        // reads back just the hour and minute.
        _scheduleTime.Value = DateTime.Today.AddHours(_config.Schedule.Hour).AddMinutes(_config.Schedule.Minute);
    }

    private void ApplyValues()
    {
        _config.InstitutionCode = _institutionCode.Text.Trim();
        _config.InstitutionName = _institutionName.Text.Trim();
        _config.FormId = _formId.Text.Trim();
        // Saving through this dialog always turns DryRun off, whatever it was before.
        _config.DryRun = false;
        // The API key is passed untrimmed, unlike the text fields above.
        _config.ExternalApi.SetApiKey(_apiKey.Text);
        _config.ExternalApi.TimeoutSeconds = (int)_timeout.Value;
        _config.Schedule.Enabled = _scheduleEnabled.Checked;
        _config.Schedule.Monday = _mon.Checked;
        _config.Schedule.Tuesday = _tue.Checked;
        _config.Schedule.Wednesday = _wed.Checked;
        _config.Schedule.Thursday = _thu.Checked;
        _config.Schedule.Friday = _fri.Checked;
        _config.Schedule.Saturday = _sat.Checked;
        _config.Schedule.Sunday = _sun.Checked;
        _config.Schedule.Hour = _scheduleTime.Value.Hour;
        _config.Schedule.Minute = _scheduleTime.Value.Minute;
    }

    private void SaveAndClose()
    {
        // Values are copied into the shared config before validation, so when the warning below
        // returns early the in-memory config already holds the edited values although nothing was
        // persisted.
        ApplyValues();

        // An enabled schedule with no day selected is rejected and the dialog stays open; a
        // disabled schedule may have no days.
        if (_config.Schedule.Enabled
            && !_config.Schedule.IsSelected(DayOfWeek.Monday)
            && !_config.Schedule.IsSelected(DayOfWeek.Tuesday)
            && !_config.Schedule.IsSelected(DayOfWeek.Wednesday)
            && !_config.Schedule.IsSelected(DayOfWeek.Thursday)
            && !_config.Schedule.IsSelected(DayOfWeek.Friday)
            && !_config.Schedule.IsSelected(DayOfWeek.Saturday)
            && !_config.Schedule.IsSelected(DayOfWeek.Sunday))
        {
            MessageBox.Show(this, "자동 실행을 사용하려면 요일을 하나 이상 선택해 주세요.", "스케줄 설정", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // Persisting happens before DialogResult is set, so the dialog closes only after Save
        // returns; if Save throws, DialogResult is not set.
        _config.Save();
        DialogResult = DialogResult.OK;
    }
}
