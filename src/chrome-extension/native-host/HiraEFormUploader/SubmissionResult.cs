namespace HiraEFormUploader;

/// <summary>
/// IHiraAdapter 호출 결과.
/// </summary>
internal sealed class SubmissionResult
{
}
