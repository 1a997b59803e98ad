namespace HiraEFormUploader;

/// <summary>
/// 프로그램 옆 data 폴더의 파일 경로.
/// </summary>
internal static class AppPaths
{
    /// <summary>
    /// Relative to the executable, not the working directory.
    /// </summary>
    public static string DataDirectory { get; } = Path.Combine(AppContext.BaseDirectory, "data");
    public static string RegionCodeFile { get; } = Path.Combine(DataDirectory, "region_codes.json");
    public static string ConfigFile { get; } = Path.Combine(DataDirectory, "config.json");
}
