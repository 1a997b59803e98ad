/*
 * Tests the region code mapper against the default JSON file it writes and against entries added
 * to that file. Each test starts with the file deleted, so the mapper writes it afresh.
 */
namespace HiraEFormUploader.Tests;

using System.Text.Json;
using Xunit;

public sealed class RegionCodeMapperTests
{
    public RegionCodeMapperTests()
    {
        // xUnit builds a new instance for each test, so this runs before every test.
        File.Delete(AppPaths.RegionCodeFile);
    }

    [Fact]
    public void WritesDefaultFileAndMapsNamesToCodes()
    {
        var mapper = new RegionCodeMapper();

        // Reading the file proves the constructor created it. Its first byte must not be 0xEF, the
        // lead byte of a UTF-8 byte order mark.
        Assert.NotEqual(0xEF, File.ReadAllBytes(AppPaths.RegionCodeFile)[0]);
        Assert.Equal(("11", "11680"), mapper.Map("서울특별시", "강남구"));
        Assert.Equal(("11", "11680"), mapper.Map("서울", "강남"));
        Assert.Equal(("11", "11680"), mapper.Map("11", "강남구"));
        Assert.Equal(("26", "26110"), mapper.Map("26", "26110"));
    }

    [Fact]
    public void UnknownRegionsThrow()
    {
        var mapper = new RegionCodeMapper();

        Assert.Contains("시도 코드 매핑 실패", Assert.Throws<InvalidOperationException>(() => mapper.Map("화성", "강남구")).Message);
        // The province resolves, but the default file lists no districts under it, so the error
        // differs from an unknown name.
        Assert.Contains("경기도 시군구 매핑 정보가 없습니다", Assert.Throws<InvalidOperationException>(() => mapper.Map("경기도", "수원시")).Message);
        Assert.Contains("시군구 코드 매핑 실패", Assert.Throws<InvalidOperationException>(() => mapper.Map("서울", "해운대구")).Message);
    }

    [Fact]
    public void ReadsCodesAddedToTheFile()
    {
        _ = new RegionCodeMapper();
        var data = JsonSerializer.Deserialize<RegionCodeData>(File.ReadAllText(AppPaths.RegionCodeFile))!;
        data.Sggu["경기도"] = new() { ["수원시"] = "41110" };
        File.WriteAllText(AppPaths.RegionCodeFile, JsonSerializer.Serialize(data));

        // The short province name still finds the added entry, which is keyed by the full name.
        Assert.Equal(("41", "41110"), new RegionCodeMapper().Map("경기", "수원시"));
    }
}
