/*
 * Records temporary folder paths on a static stack and later deletes them, newest first, walking
 * each folder recursively. Files and directories that cannot be removed are skipped silently, so a
 * partly emptied tree can remain.
 */
using System;
using System.Collections.Generic;
using System.IO;using System.Linq;
using System.Threading.Tasks;using System.Windows;
namespace Visio {

  public class TempFileManager {
    static Stack<String> folders;

    public static void AggiungiCartella(String path) {
      if (folders == null)
        folders = new Stack<string>();

      folders.Push(path);

    }
    public static void EliminaCartelle() {
      if (folders == null)
        return;

      // Popping empties the stack, so calling this again deletes nothing until new folders are
      // added.
      while (folders.Count > 0) {
        var f = folders.Pop();
        cancellaCartella(f);
      }
    }
    public static void cancellaCartella(String path) {
      if (!Directory.Exists(path)) return;

      var Files = Directory.GetFiles(path);
      var Dir = Directory.GetDirectories(path);


      foreach (String file in Files) {
        // Clearing read-only lets File.Delete succeed; a locked or vanished file stays and the loop
        // continues.
        try {
          File.SetAttributes(file, FileAttributes.Normal);
          File.Delete(file);
        }
        catch (Exception) {
        }
      }

      foreach (var d in Dir) {
        cancellaCartella(d);
      }

      try {
        // A non-recursive delete succeeds only if every file and subfolder above was removed;
        // otherwise the folder stays.
        Directory.Delete(path, false);
      }
      catch(Exception) {

      }


    }
  }
}
