// Stand-in for the vendor SDK namespace PowersoftSDK.IO, which can't be had: only the members this project calls.
namespace PowersoftSDK.IO;

public static class Path
{
    public static string EnsureFileName(string fileName, string defaultFileName) =>
        string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 ? defaultFileName : fileName;

    // A new name in the temporary folder; unlike System.IO.Path.GetTempFileName no file is created.
    public static string GetUniqueTempFileName() => System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".tmp");
}

public static class Directory
{
    public static string Ensure(string path) { System.IO.Directory.CreateDirectory(path); return path; }
}

public delegate bool FileTypeImportHandler(string path, System.Type dataType, out object data);
public delegate bool FileTypeExportHandler(string path, object data);

public class FileTypeHandler
{
    public FileTypeHandler(string extension, string description, FileTypeImportHandler importHandler, FileTypeExportHandler exportHandler, System.Type dataType)
    {
        Extension = extension; Description = description; ImportHandler = importHandler; ExportHandler = exportHandler; DataType = dataType;
    }
    public string Extension { get; }
    public string Description { get; }
    public FileTypeImportHandler ImportHandler { get; }
    public FileTypeExportHandler ExportHandler { get; }
    public System.Type DataType { get; }
}

public interface IFileTypeManager
{
    void Register(string name, FileTypeHandler handler, bool replace);
    bool TryImport(string path, System.Type dataType, out object data);
}

public class FileTypeManager : IFileTypeManager
{
    private readonly System.Collections.Generic.Dictionary<string, FileTypeHandler> m_handlers = new(System.StringComparer.OrdinalIgnoreCase);
    public static FileTypeManager Default { get; } = new();

    public void Register(string name, FileTypeHandler handler, bool replace)
    {
        lock (m_handlers)
            if (replace || !m_handlers.ContainsKey(handler.Extension)) m_handlers[handler.Extension] = handler;
    }

    public bool TryImport(string path, System.Type dataType, out object data)
    {
        FileTypeHandler handler;
        lock (m_handlers) m_handlers.TryGetValue(System.IO.Path.GetExtension(path), out handler);
        data = null;
        return handler?.ImportHandler != null && dataType.IsAssignableFrom(handler.DataType) && handler.ImportHandler(path, dataType, out data);
    }
}
