namespace HiraEFormUploader;

using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// HIRA 호출부를 격리한 인터페이스.
/// </summary>
internal interface IHiraAdapter
{
    /// <summary>
    /// Validation and submission take the same JSON payload string, and both report their outcome
    /// as a SubmissionResult.
    /// </summary>
    Task<SubmissionResult> ValidateAsync(string json, CancellationToken cancellationToken);
    Task<SubmissionResult> SubmitAsync(string json, CancellationToken cancellationToken);

    /// <summary>
    /// HIRA 서버 종류 코드 조회.
    /// </summary>
    Task<SubmissionResult> GetServerTypeAsync(CancellationToken cancellationToken);
}
