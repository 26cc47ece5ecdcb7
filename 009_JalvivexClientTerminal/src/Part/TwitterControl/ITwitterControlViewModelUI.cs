/*
 * UI-side calls of the Twitter view model, all tagged IsAsync. They add a row, delete one by
 * string id, make a separate cleanup call, and start creation offset updates.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.TwitterControl {
  public interface ITwitterControlViewModelUI {
    [IsAsync]
    void AddTweetRow(TweetRow row);
    [IsAsync]
    void DeleteTweetRowById(string id);
    [IsAsync]
    void CleanupDeletedRows();
    [IsAsync]
    void StartCreationOffsetUpdating();
  }
}
