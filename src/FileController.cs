/*
 * Stores and loads string data as UTF-8 files in two directories, a temporary one and a persistent
 * one, whose locations come from the FilePath section of Config. The public write methods build
 * the full path and pass it to WriteImpl. WriteImpl writes to a side file first and moves it into
 * place only after its size checks out, so a short write leaves any earlier file untouched. The
 * read methods go through ReadImpl, which returns null when the file is absent.
 */
using System.IO;
using System.Text;

public class FileController
{
    /// <summary>
    /// 一時領域に書き込み
    /// /Temp/
    /// ゲーム終了時に削除される
    /// </summary>
    public static void WriteTmp (string fileName, string saveData)
    {
        // The file name is appended after a slash without checks, so a name containing slashes
        // points into a subdirectory, which must already exist for the writer to open it.
        string path = string.Format ("{0}/{1}", Config.Get ("FilePath", "Temp"), fileName);
        WriteImpl (path, saveData);
    }

    public static string ReadTmp (string fileName)
    {
        string path = string.Format ("{0}/{1}", Config.Get ("FilePath", "Temp"), fileName);
        return ReadImpl (path);
    }

    /// <summary>
    /// 永続領域に書き込み
    /// /Persistent/ゲーム終了後もデータを残したいファイル用
    /// </summary>
    public static void WriteResouce (string fileName, string saveData)
    {
        string path = string.Format ("{0}/{1}", Config.Get ("FilePath", "Persistent"), fileName);
        WriteImpl (path, saveData);
    }

    public static string ReadResouce (string fileName)
    {
        string path = string.Format ("{0}/{1}", Config.Get ("FilePath", "Persistent"), fileName);
        return ReadImpl (path);
    }

    /// <summary>
    /// ファイルに書き込む
    /// </summary>
    private static void WriteImpl (string path, string data)
    {
        // The side file is the target path plus ".temporary"; any leftover one from an earlier
        // write is deleted before writing.
        string tempPath = string.Format ("{0}.temporary", path);

        path = path.Replace ('\\', '/');
        tempPath = tempPath.Replace ('\\', '/');

        if (File.Exists (tempPath)) {
            File.Delete (tempPath);
        }

        using (StreamWriter writer = new StreamWriter (tempPath, false, System.Text.Encoding.GetEncoding ("UTF-8"))) {
            writer.Write (data);
        }

        // 保存の成功 / 失敗で挙動の分岐
        // ファイルが出来ていなければ
        if (!File.Exists (tempPath)) {
            return;
        }

        FileInfo fileInfo = new FileInfo (tempPath);
        if (null == fileInfo) {
            return;
        }

        // ファイルサイズが小さい場合は書き込みに失敗しているので保存用ファイルを作り直す
        long byteCount = Encoding.UTF8.GetByteCount (data);
        // Accepted sizes are the raw UTF-8 byte count, or that count plus the 3-byte preamble if
        // the writer added one. For "abc", 3 or 6 bytes pass; any other size deletes the side file
        // and keeps the old target.
        if (fileInfo.Length == byteCount || fileInfo.Length == byteCount + Encoding.UTF8.GetPreamble ().Length) {
            if (File.Exists (path)) {
                File.Delete (path);
            }

            // 保存用ファイルに置き換え
            fileInfo.MoveTo (path);
        } else {
            // ファイル削除
            fileInfo.Delete ();
        }
    }

    /// <summary>
    /// ファイルを読み込む
    /// </summary>
    private static string ReadImpl (string path)
    {
        string data;

        // ファイルが存在しない場合は終了
        if (File.Exists (path)) {
            using (StreamReader reader = new StreamReader (path, System.Text.Encoding.GetEncoding ("UTF-8"))) {
                data = reader.ReadToEnd ();
            }
        } else {
            // Callers get null, not an empty string, for a missing file.
            return null;
        }

        return data;
    }
}
