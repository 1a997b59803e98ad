/*
 * Converts region names, or values already in code form, into a two-digit sido code and a
 * five-digit sggu code using a JSON table on disk. The constructor writes a built-in default table
 * when the file is missing, then loads it once into _data, so each Map call reads only memory. Map
 * normalizes both inputs, resolves the sido code, looks up that code's full sido name, and uses
 * the name to pick the sggu table. Any value that cannot be matched throws
 * InvalidOperationException.
 */
namespace HiraEFormUploader;

using System.Text.Json;

/// <summary>
/// 행정구역명을 HIRA API가 요구하는 시도/시군구 코드로 변환합니다.
/// </summary>
internal sealed class RegionCodeMapper
{
    private readonly RegionCodeData _data;

    public RegionCodeMapper()
    {
        EnsureMappingFile();
        _data = LoadMappingFile();
    }

    public (string SidoCode, string SgguCode) Map(string sidoValue, string sgguValue)
    {
        var sido = Normalize(sidoValue);
        var sggu = Normalize(sgguValue);

        // When both inputs already look like codes they are returned unchanged, without checking
        // the table. If only one is a code, the lookup below still runs: ("11", "종로구") passes "11"
        // through and then needs the name 서울특별시 to find the sggu table.
        if (sido.Length == 2 && sido.All(char.IsDigit) && sggu.Length == 5 && sggu.All(char.IsDigit))
        {
            return (sido, sggu);
        }

        var sidoCode = ResolveSidoCode(sido);
        var sidoName = ResolveSidoName(sidoCode);
        var sgguCode = ResolveSgguCode(sidoCode, sidoName, sggu);
        return (sidoCode, sgguCode);
    }

    private string ResolveSidoCode(string value)
    {
        if (value.Length == 2 && value.All(char.IsDigit))
        {
            return value;
        }

        foreach (var item in _data.Sido)
        {
            // A value matches a full name, the code itself, or the name with its suffix removed.
            // For "서울", RemoveSuffix turns 서울특별시 into 서울, so 11 is returned; the first match in
            // dictionary order wins.
            if (Normalize(item.Key) == value || Normalize(item.Value) == value || Normalize(RemoveSuffix(item.Key)) == value)
            {
                return item.Value;
            }
        }

        throw new InvalidOperationException($"시도 코드 매핑 실패: '{value}'. data/region_codes.json을 확인해 주세요.");
    }

    private string ResolveSidoName(string code)
    {
        // A missing code yields a default pair whose Key is null, which triggers the throw; this
        // also rejects a two-digit code that ResolveSidoCode passed through but the table lacks.
        return _data.Sido.FirstOrDefault(x => x.Value == code).Key ?? throw new InvalidOperationException($"등록되지 않은 시도코드입니다: {code}");
    }

    private string ResolveSgguCode(string sidoCode, string sidoName, string value)
    {
        if (value.Length == 5 && value.All(char.IsDigit))
        {
            return value;
        }

        // Sggu tables are keyed by the full sido name; with the default data only 서울특별시 has one,
        // so other regions throw here until the file is extended.
        if (!_data.Sggu.TryGetValue(sidoName, out var table))
        {
            throw new InvalidOperationException($"{sidoName} 시군구 매핑 정보가 없습니다. data/region_codes.json에 추가해 주세요.");
        }

        foreach (var item in table)
        {
            // Sggu entries match only on their full or suffix-stripped name, never on the code:
            // "종로" matches 종로구 and yields 11110.
            if (Normalize(item.Key) == value || Normalize(RemoveSuffix(item.Key)) == value)
            {
                return item.Value;
            }
        }

        throw new InvalidOperationException($"시군구 코드 매핑 실패: '{sidoName} {value}'. data/region_codes.json에 코드를 추가해 주세요.");
    }

    private static string Normalize(string value)
    {
        // Null becomes empty, and spaces and both middle-dot variants are removed, so "서울 특별시" and
        // "서울특별시" compare equal.
        return (value ?? "").Trim().Replace(" ", "").Replace("·", "").Replace("ㆍ", "");
    }

    private static string RemoveSuffix(string value)
    {
        // Longer suffixes come first: if 시 were checked before 특별시, 서울특별시 would become 서울특별 and
        // never match "서울". Only one suffix is stripped.
        string[] suffixes = ["특별자치시", "특별자치도", "특별시", "광역시", "자치시", "자치도", "도", "시", "군", "구"];
        foreach (var suffix in suffixes)
        {
            if (value.EndsWith(suffix, StringComparison.Ordinal))
            {
                return value[..^suffix.Length];
            }
        }
        return value;
    }

    private static void EnsureMappingFile()
    {
        // An existing file is never overwritten, so entries added to it survive restarts.
        if (File.Exists(AppPaths.RegionCodeFile))
        {
            return;
        }

        Directory.CreateDirectory(AppPaths.DataDirectory);
        var defaults = CreateDefaultData();
        File.WriteAllText(AppPaths.RegionCodeFile, JsonSerializer.Serialize(defaults, new JsonSerializerOptions { WriteIndented = true }), new System.Text.UTF8Encoding(false));
    }

    private static RegionCodeData LoadMappingFile()
    {
        var json = File.ReadAllText(AppPaths.RegionCodeFile, System.Text.Encoding.UTF8);
        // Property names match regardless of case. Content that deserializes to null falls back to
        // the defaults in memory without rewriting the file, while malformed JSON throws out of
        // the constructor.
        return JsonSerializer.Deserialize<RegionCodeData>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? CreateDefaultData();
    }

    private static RegionCodeData CreateDefaultData()
    {
        return new RegionCodeData
        {
            Sido = new Dictionary<string, string>
            {
                ["서울특별시"] = "11",
                ["부산광역시"] = "26",
                ["대구광역시"] = "27",
                ["인천광역시"] = "28",
                ["광주광역시"] = "29",
                ["대전광역시"] = "30",
                ["울산광역시"] = "31",
                ["세종특별자치시"] = "36",
                ["경기도"] = "41",
                ["강원특별자치도"] = "51",
                ["충청북도"] = "43",
                ["충청남도"] = "44",
                ["전북특별자치도"] = "52",
                ["전라남도"] = "46",
                ["경상북도"] = "47",
                ["경상남도"] = "48",
                ["제주특별자치도"] = "50",
            },
            Sggu = new Dictionary<string, Dictionary<string, string>>
            {
                ["서울특별시"] = new()
                {
                    ["종로구"] = "11110",
                    ["중구"] = "11140",
                    ["용산구"] = "11170",
                    ["성동구"] = "11200",
                    ["광진구"] = "11215",
                    ["동대문구"] = "11230",
                    ["중랑구"] = "11260",
                    ["성북구"] = "11290",
                    ["강북구"] = "11305",
                    ["도봉구"] = "11320",
                    ["노원구"] = "11350",
                    ["은평구"] = "11380",
                    ["서대문구"] = "11410",
                    ["마포구"] = "11440",
                    ["양천구"] = "11470",
                    ["강서구"] = "11500",
                    ["구로구"] = "11530",
                    ["금천구"] = "11545",
                    ["영등포구"] = "11560",
                    ["동작구"] = "11590",
                    ["관악구"] = "11620",
                    ["서초구"] = "11650",
                    ["강남구"] = "11680",
                    ["송파구"] = "11710",
                    ["강동구"] = "11740",
                },
            },
        };
    }
}

internal sealed class RegionCodeData
{
    public Dictionary<string, string> Sido { get; set; } = new();
    public Dictionary<string, Dictionary<string, string>> Sggu { get; set; } = new();
}
