/*
 * Holds the uploader settings and persists them as JSON. Load reads the config file or falls back
 * to defaults, and Save writes the whole object back after creating the data directory.
 * ExternalApiConfig keeps its API key in a private property reached through GetApiKey and
 * SetApiKey. ScheduleConfig stores one flag per weekday, and IsSelected maps a DayOfWeek to its
 * flag.
 */
namespace HiraEFormUploader;

using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// data/config.json에 저장되는 업로더 설정.
/// </summary>
internal sealed class AppConfig
{
    public string InstitutionCode { get; set; } = "";
    public string InstitutionName { get; set; } = "";
    public string FormId { get; set; } = "";
    public bool DryRun { get; set; }
    public ExternalApiConfig ExternalApi { get; set; } = new();
    public ScheduleConfig Schedule { get; set; } = new();

    public static AppConfig Load()
    {
        if (!File.Exists(AppPaths.ConfigFile))
        {
            return new AppConfig();
        }

        var json = File.ReadAllText(AppPaths.ConfigFile, System.Text.Encoding.UTF8);
        // A JSON null gives defaults, while malformed JSON throws.
        return JsonSerializer.Deserialize<AppConfig>(json) ?? new AppConfig();
    }

    public void Save()
    {
        Directory.CreateDirectory(AppPaths.DataDirectory);
        // The file is written indented, as UTF-8 without a byte order mark.
        File.WriteAllText(AppPaths.ConfigFile, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }), new System.Text.UTF8Encoding(false));
    }
}

internal sealed class ExternalApiConfig
{
    /// <summary>
    /// JsonInclude lets the serializer read and write this private key.
    /// </summary>
    [JsonInclude]
    private string ApiKey { get; set; } = "";

    public int TimeoutSeconds { get; set; } = 30;

    public string GetApiKey() => ApiKey;

    /// <summary>
    /// Null becomes an empty string, and surrounding spaces are trimmed.
    /// </summary>
    public void SetApiKey(string value) => ApiKey = (value ?? "").Trim();
}

internal sealed class ScheduleConfig
{
    public bool Enabled { get; set; }
    public bool Monday { get; set; }
    public bool Tuesday { get; set; }
    public bool Wednesday { get; set; }
    public bool Thursday { get; set; }
    public bool Friday { get; set; }
    public bool Saturday { get; set; }
    public bool Sunday { get; set; }
    public int Hour { get; set; }
    public int Minute { get; set; }

    /// <summary>
    /// The default arm returns Sunday for Sunday and for any value outside the named days.
    /// </summary>
    public bool IsSelected(DayOfWeek day) => day switch
    {
        DayOfWeek.Monday => Monday,
        DayOfWeek.Tuesday => Tuesday,
        DayOfWeek.Wednesday => Wednesday,
        DayOfWeek.Thursday => Thursday,
        DayOfWeek.Friday => Friday,
        DayOfWeek.Saturday => Saturday,
        _ => Sunday,
    };
}
