using System.IO;
using System.Text.Json;

/// <summary>
/// Turns a plain data object (public fields, e.g. ModeData or AchievementData) into bytes for the
/// cloud store and back. The bytes are UTF-8 JSON.
/// </summary>
public static class PlayerPrefsSerializer {
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public static byte[] EncodeToBytes(object obj) {
        return JsonSerializer.SerializeToUtf8Bytes(obj, obj.GetType(), options);
    }

    /// <summary>
    /// Reads the rest of the stream as one object of type T, as written by EncodeToBytes.
    /// </summary>
    public static T LoadFromMemoryStream<T>(MemoryStream stream) where T : class {
        return JsonSerializer.Deserialize<T>(stream, options);
    }
}
