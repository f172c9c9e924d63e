/*
 * The caller calls ProcessDownload again and again, one frame per call, until IsDone. The first
 * call starts Download on the thread pool, which copies the response or file into the caller's
 * stream in 80 KB chunks, counting the bytes and stamping the time of each chunk. Each call then
 * checks, after a frame, whether the task has finished (taking its error, if any) or has been
 * silent longer than Timeout (cancelling it). Dispose cancels an unfinished task and waits for it;
 * the output stream is never disposed here.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

// Downloads a URL into a stream in the background (http, https, file or a plain path), for files too big for WWW.
// ProcessDownload runs one frame of waiting; Progress, IsDone and Error tell how it goes. A download that gets no
// data for Timeout fails. InFlight counts the downloads under way.
public class WwwAlternative : IDisposable
{
    /// <summary>
    /// It is raised when a task starts and lowered in the task's finally, so a failed or cancelled
    /// download also leaves the count.
    /// </summary>
    public static int InFlight;

    private readonly string _url;
    private readonly Stream _output;
    private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
    private Task _task;
    private long _received;
    /// <summary>
    /// It stays -1 until the length is known. With no Content-Length it remains -1, and Progress
    /// reads 0 until IsDone.
    /// </summary>
    private long _length = -1;
    private DateTime _lastDataTime;

    public TimeSpan Timeout = TimeSpan.FromSeconds(60);

    public WwwAlternative(string url, Stream output)
    {
        _url = url;
        _output = output;
    }

    public bool IsDone { get; private set; }

    public string Error { get; private set; }

    public float Progress
    {
        get
        {
            if (IsDone)
            {
                return 1f;
            }
            // Interlocked.Read pairs with the background Interlocked.Add. For example, 40960 of
            // 163840 bytes gives 0.25.
            return _length > 0 ? (float)Interlocked.Read(ref _received) / _length : 0f;
        }
    }

    public IEnumerator ProcessDownload()
    {
        if (IsDone)
        {
            yield break;
        }
        // Only the first call starts the task; later calls only wait and check.
        if (_task == null)
        {
            // Until the first chunk arrives, the timeout counts from the start.
            _lastDataTime = DateTime.UtcNow;
            Interlocked.Increment(ref InFlight);
            _task = Task.Run(async () =>
            {
                try
                {
                    await Download(_cancel.Token);
                }
                finally
                {
                    Interlocked.Decrement(ref InFlight);
                }
            });
        }

        yield return null;

        if (_task.IsCompleted)
        {
            if (_task.Exception != null)
            {
                // GetBaseException unwraps the AggregateException to the failure itself, such as
                // the HttpRequestException from a non-success status. On success Error stays null.
                Error = _task.Exception.GetBaseException().Message;
            }
            IsDone = true;
        }
        else if (DateTime.UtcNow - _lastDataTime > Timeout)
        {
            // The task may still be winding down after IsDone is set; Dispose waits for it.
            _cancel.Cancel();
            Error = "timeout";
            IsDone = true;
        }
    }

    private async Task Download(CancellationToken token)
    {
        Uri uri;
        if (Uri.TryCreate(_url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
            // ResponseHeadersRead returns once the headers are in, so the body streams through
            // Copy instead of being buffered whole.
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, token))
            {
                response.EnsureSuccessStatusCode();
                _length = response.Content.Headers.ContentLength ?? -1;
                using (var input = await response.Content.ReadAsStreamAsync())
                {
                    await Copy(input, token);
                }
            }
            return;
        }

        // A file URI gives its local path; any other string, such as a relative path, is opened as
        // it stands.
        var path = uri != null && uri.IsFile ? uri.LocalPath : _url;
        using (var input = File.OpenRead(path))
        {
            _length = input.Length;
            await Copy(input, token);
        }
    }

    private async Task Copy(Stream input, CancellationToken token)
    {
        // 81920 bytes is the default buffer size of Stream.CopyTo.
        var buffer = new byte[81920];
        int read;
        // ReadAsync returns 0 at the end of the input, which ends the loop.
        while ((read = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
        {
            await _output.WriteAsync(buffer, 0, read, token);
            Interlocked.Add(ref _received, read);
            _lastDataTime = DateTime.UtcNow;
        }
        await _output.FlushAsync(token);
    }

    public void Dispose()
    {
        // Only an unfinished task is cancelled and waited for. A cancellation or failure comes out
        // of Wait as an AggregateException and is dropped.
        if (_task != null && !_task.IsCompleted)
        {
            _cancel.Cancel();
            try
            {
                _task.Wait();
            }
            catch (AggregateException)
            {
            }
        }
        _cancel.Dispose();
    }
}
