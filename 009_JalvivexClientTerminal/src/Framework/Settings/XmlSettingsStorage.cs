/*
 * Holds settings backends in a dictionary keyed by persist id, filled from an XML file through
 * SharpSerializer when constructed (unless noLoad) and written back when saved. Reading goes from
 * ReadSettings to ReadFromFile, which copies the file into memory with retries, and then to
 * ReadFromStream, which deserializes and checks the type. Any failure falls back to
 * ProduceNewDocument, and a file that exists but cannot be used is copied to a .bak file first.
 * Saving updates the dictionary under settingsSync, then RequestStoreBackend merges concurrent
 * requests so that only one thread writes at a time. DoStoreBackend serializes with a timeout and
 * writes the file, retrying both steps. NoLayout switches off both reading and writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using NLog;
using Polenter.Serialization;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
  public class XmlSettingsStorage : AbstractSettingsStorage
  {
    /// <summary>
    /// ValidateLayoutFile turns these into messages. Only InvalidFormat and UnknownException lead
    /// ReadSettings to make a backup copy.
    /// </summary>
    private enum FileReadResult
    {
      FileNotFound,
      FailToAccess,
      UnknownException,
      InvalidFormat,
      Success
    }

    public static readonly string DefaultFilename = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
      "JalvivexTerminal",
      "settings.xml");

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Shared by DoSaveToStream. Reading builds a new serializer on each call instead of using this
    /// one.
    /// </summary>
    private static readonly SharpSerializer serializer = CreateSerializer();
    /// <summary>
    /// Applies to each serialization attempt separately, so one save can take up to ten timeouts.
    /// </summary>
    private static readonly TimeSpan SerializeTimeout = TimeSpan.FromSeconds(5);

    private const int MaxSerializeRetryCount = 10;
    private const int MaxDeserializeRetryCount = 10;

    private readonly string path;
    /// <summary>
    /// When true, ReadSettings returns ProduceNewDocument without touching the file and
    /// StoreBackend returns at once.
    /// </summary>
    private readonly bool noLayout;

    // --- Dynamic state:
    private readonly object settingsSync = new object();
    /// <summary>
    /// Replaced as a whole by load, import and reload. It stays null after construction with noLoad
    /// until one of those runs, which is why StoreBackend checks for null.
    /// </summary>
    private Dictionary<string, ISettingsBackend> settings;
    private readonly Dictionary<string, int> persistIdIndexes = new Dictionary<string, int>();

    public XmlSettingsStorage(string path, bool noLayout, bool noLoad = false)
    {
      this.path = path;
      this.noLayout = noLayout;

      if (!noLoad)
      {
        LoadSettings();
      }
    }

    public override void Dispose()
    {
      Interlocked.Exchange(ref requestedSavingsCount, int.MinValue);
      base.Dispose();
    }

    /// <summary>
    /// Type names are written without version, culture or public key token, so a saved file does
    /// not tie its types to one assembly version.
    /// </summary>
    private static SharpSerializer CreateSerializer()
    {
      var settings = new SharpSerializerXmlSettings
      {
        IncludeAssemblyVersionInTypeName = false,
        IncludeCultureInTypeName = false,
        IncludePublicKeyTokenInTypeName = false,
        Encoding = Encoding.UTF8
      };
      return new SharpSerializer(settings);
    }

    protected void LoadSettings()
    {
      LoadSettings(path);
    }

    private void LoadSettings(string filename)
    {
      // Copying into a new Dictionary gives a concrete Dictionary whatever IDictionary
      // implementation the deserializer produced.
      settings = new Dictionary<string, ISettingsBackend>(ReadSettings(filename));
    }

    /// <summary>
    /// Overridable source of the starting document, used for NoLayout and for every read failure.
    /// </summary>
    protected virtual Dictionary<string, ISettingsBackend> ProduceNewDocument()
    {
      return new Dictionary<string, ISettingsBackend>();
    }

    protected bool NoLayout { get { return noLayout; } }

    private IDictionary<string, ISettingsBackend> ReadSettings(string filename)
    {
      if (NoLayout)
      {
        return ProduceNewDocument();
      }

      IDictionary<string, ISettingsBackend> loadedSettings;
      FileReadResult result = ReadFromFile(filename, out loadedSettings);
      if (result == FileReadResult.Success)
      {
        return loadedSettings;
      }

      if (result == FileReadResult.InvalidFormat || result == FileReadResult.UnknownException)
      {
        // If we have a file but it can't be used, back it up and log out what happened

        try
        {
          File.Copy(path, path + ".bak", overwrite: true);
        }
        catch (Exception e)
        {
          logger.Warn(e, "Exception while backing up the layout `{0}`", filename);
        }
      }

      return ProduceNewDocument();
    }

    private FileReadResult ReadFromFile(string filename, out IDictionary<string, ISettingsBackend> loadedSettings)
    {
      loadedSettings = null;
      if (!File.Exists(filename))
      {
        logger.Info("Settings file not found ({0})", filename);
        return FileReadResult.FileNotFound;
      }

      Exception exception = null;
      MemoryStream memoryStream = null;

      int tryCount = 0;
      // Only IOException is retried, up to 10 times with 50 ms pauses, which covers a writer
      // holding the file with FileShare.None.
      while (memoryStream == null && tryCount < MaxDeserializeRetryCount)
      {
        tryCount++;
        try
        {
          using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
          {
            // The whole file is copied into memory, so the file is closed again before
            // deserialization starts.
            memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
          }
        }
        catch (IOException ioe)
        {
          exception = ioe;
          Thread.Sleep(50);
          // memoryStream is assigned before CopyTo, so a failed copy would leave a partial stream
          // that ends the loop. Resetting it forces another attempt.
          memoryStream = null;
        }
        catch (Exception e)
        {
          logger.Debug(e, "Can't read {0}", filename);
          return FileReadResult.UnknownException;
        }
      }

      if (memoryStream == null)
      {
        logger.Warn(exception, "Failed to access settings file, here's the last exception:");
        return FileReadResult.FailToAccess;
      }

      // CopyTo leaves the position at the end, and deserializing from there would read nothing.
      memoryStream.Position = 0;

      StreamReadResult result = ReadFromStream(memoryStream, out loadedSettings);
      if (result == StreamReadResult.Success)
      {
        return FileReadResult.Success;
      }

      logger.Warn("Got {0} while trying to read settings from '{1}'", result, filename);
      return FileReadResult.InvalidFormat;
    }

    /// <summary>
    /// Each of the three failure results becomes InvalidFormat in ReadFromFile.
    /// </summary>
    protected virtual StreamReadResult ReadFromStream(MemoryStream stream, out IDictionary<string, ISettingsBackend> loadedSettings)
    {
      loadedSettings = null;
      object result;
      try
      {
        result = CreateSerializer().Deserialize(stream);
      }
      catch (Exception e)
      {
        logger.Warn(e, "Can't deserialize settings");
        return StreamReadResult.DeserializationException;
      }

      if (result == null)
      {
        return StreamReadResult.NullAfterDeserialization;
      }

      // An object of another type gives null here and is reported as NullSettings.
      loadedSettings = result as IDictionary<string, ISettingsBackend>;

      if (loadedSettings == null)
      {
        logger.Warn("Instead of {0} got {1} from the settings file", typeof(IDictionary<string, ISettingsBackend>).Name, result.GetType().Name);
        return StreamReadResult.NullSettings;
      }

      return StreamReadResult.Success;
    }

    protected override void StoreBackend()
    {
      // The main file is written compressed. Export writes uncompressed.
      StoreBackend(path, compress: true);
    }

    private Task<byte[]> SerializeAsync(
      IDictionary<string, ISettingsBackend> backendSettings, CancellationToken cancellationToken)
    {
      // LongRunning runs the work on its own thread rather than a pool thread. If the token is
      // already cancelled, the task does not start and awaiting it throws
      // OperationCanceledException.
      return Task.Factory.StartNew(() =>
      {
      // ReSharper disable once AccessToDisposedClosure
      cancellationToken.Register(Thread.CurrentThread.Abort);
        using (var memoryStream = new MemoryStream())
        {
          DoSaveToStream(backendSettings, memoryStream);
          return memoryStream.ToArray();
        }
      }, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
    }

    public static void DoSaveToStream(IDictionary<string, ISettingsBackend> settings, Stream stream)
    {
      serializer.Serialize(settings, stream);
    }

    private void StoreBackend(string filename, bool compress)
    {
      // Nothing is written when layouts are off or no dictionary has been loaded yet.
      if (NoLayout || settings == null)
      {
        return;
      }

      string dirname = Path.GetDirectoryName(filename);
      if (!string.IsNullOrWhiteSpace(dirname) && !Directory.Exists(dirname))
      {
        Directory.CreateDirectory(dirname);
      }

      RequestStoreBackend(filename, compress);
    }

    /// <summary>
    /// Number of outstanding save requests. It is 0 while idle, and the first caller to raise it to
    /// 1 does the writing.
    /// </summary>
    private int requestedSavingsCount;

    /// <summary>
    /// Example: A raises the count to 1 and saves, while B and C call during that save and leave
    /// the count at 3. A swaps it back to 1, sees 3, saves once more for both, then sees 1 and
    /// decrements to 0. Late requests are served with the running caller's filename and compress
    /// flag.
    /// </summary>
    private void RequestStoreBackend(string filename, bool compress)
    {
      if (Interlocked.Increment(ref requestedSavingsCount) > 1)
      {
        return;
      }

      int localCountSnapshot;
      do
      {
        DoStoreBackend(filename, compress);
        localCountSnapshot = Interlocked.Exchange(ref requestedSavingsCount, 1);
      } while (localCountSnapshot > 1 || Interlocked.Decrement(ref requestedSavingsCount) > 0);
    }

    private void DoStoreBackend(string filename, bool compress)
    {
      bool success = false;
      int tryCount = 0;
      Exception exception = null;
      while (!success && tryCount < MaxSerializeRetryCount)
      {
        tryCount++;
        exception = null;
        byte[] data;
        // The lock keeps the dictionary from changing during serialization. The file write happens
        // after the lock is released.
        lock (settingsSync)
        {
          using (var cts = new CancellationTokenSource(SerializeTimeout))
          {
            Task<byte[]> task = SerializeAsync(settings, cts.Token);
            try
            {
              data = task.GetAwaiter().GetResult();
            }
            catch (OperationCanceledException e)
            {
              logger.Warn(e, "Timeout while saving settings of {0} items", settings.Count);
              // A timeout leaves exception null, which was reset at the top of the loop, so the
              // final log reports a timeout.
              continue;
            }
            catch (Exception e)
            {
              exception = e;
              continue;
            }
          }
        }

        try
        {
          // FileMode.Create truncates any old content, and FileShare.None makes concurrent
          // ReadFromFile calls hit IOException and retry.
          using (var fs = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
          {
            if (compress)
            {
              FileUtil.EnableCompression(fs.SafeFileHandle);
            }

            fs.Write(data, 0, data.Length);
            fs.Close();
          }
        }
        catch (IOException ioe)
        {
          exception = ioe;
          Thread.Sleep(50);
          // Only IOException from the write is retried. Other exceptions leave the method and
          // reach the caller.
          continue;
        }

        success = true;
      }

      // After all attempts fail, the save is only logged and the caller sees no error.
      if (!success)
      {
        if (exception != null)
        {
          logger.Warn(exception, "Failed to serialize settings, here's the last exception:");
        }
        else
        {
          logger.Warn("Failed to serialize settings because of timeout");
        }
      }
    }

    #region Backend
    // IndexedPersistId cache
    public override string GetFreePersistId(string idPrefix)
    {
      // Example: the first call for prefix "Chart" with Chart1 and Chart2 present returns Chart3
      // and caches 4. The next call starts at 4, so an id handed out but not saved yet is not
      // handed out again.
      lock (settingsSync)
      {
        if (!persistIdIndexes.ContainsKey(idPrefix))
        {
          int i = 1;
          while (settings.ContainsKey(idPrefix + i))
          {
            i++;
          }
          persistIdIndexes[idPrefix] = i + 1;
          return idPrefix + i;
        }

        int j = persistIdIndexes[idPrefix];
        while (settings.ContainsKey(idPrefix + j))
        {
          j++;
        }
        persistIdIndexes[idPrefix] = j + 1;
        return idPrefix + j;
      }
    }

    public override void Export(string filename)
    {
      // Goes through the same merging logic, so it can be absorbed into a save to the main file
      // that is already running.
      StoreBackend(filename, compress: false);
    }

    public override void Import(string filename)
    {
      // Replaces the in-memory dictionary. An unreadable file leaves a fresh document from
      // ProduceNewDocument, not the previous settings.
      LoadSettings(filename);
    }

    /// <summary>
    /// Null means the file is usable. FailToAccess and UnknownException both get the generic
    /// message.
    /// </summary>
    public override string ValidateLayoutFile(string filename)
    {
      IDictionary<string, ISettingsBackend> loaded;
      FileReadResult result = ReadFromFile(filename, out loaded);
      switch (result)
      {
        case FileReadResult.Success:
          return null;
        case FileReadResult.FileNotFound:
          return Strings.T("File not found");
        case FileReadResult.InvalidFormat:
          return Strings.T("File has invalid format");
        default:
          return Strings.T("XmlSettingsStorage error");
      }
    }

    #endregion

    /// <summary>
    /// Returns null for an unknown persist id, so callers must handle a missing backend.
    /// </summary>
    protected override ISettingsBackend LoadBackend(string persistId)
    {
      ISettingsBackend result;
      lock (settingsSync)
      {
        if (!settings.TryGetValue(persistId, out result))
        {
          return null;
        }
      }

      return result;
    }

    /// <summary>
    /// Stores the passed object itself under its PersistId, replacing any earlier entry.
    /// fromPropertyChange only picks between the parameterless RequestStoreBackend and
    /// StoreBackend.
    /// </summary>
    protected override void SaveBackend(ISettingsBackend settings, bool fromPropertyChange)
    {
      if (settings.PersistId == null)
      {
        throw new InvalidOperationException("[BSAV] Settings backend object should have PersistId filled in");
      }

      lock (settingsSync)
      {
        this.settings[settings.PersistId] = settings;
      }

      if (fromPropertyChange)
      {
        RequestStoreBackend();
      }
      else
      {
        StoreBackend();
      }
    }

    /// <summary>
    /// Only the in-memory entry is removed. The file changes on the next save.
    /// </summary>
    protected override void RemoveBackend(string persistId)
    {
      lock (settingsSync)
      {
        settings.Remove(persistId);
      }
    }

    /// <summary>
    /// Rereads the file and replaces the dictionary, so in-memory changes that were not written are
    /// dropped.
    /// </summary>
    protected override void ReloadBackend()
    {
      LoadSettings();
    }
  }
}
