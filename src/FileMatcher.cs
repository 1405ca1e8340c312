using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;

namespace Visio
{
  /// <summary>
  /// Compares an old and a new placement list and returns the parts whose status changed: ADD, MOD
  /// and REM entries plus the fiducial reference.
  /// </summary>
  class FileMatcher
  {
    List<Component> oldComponents;
    List<Component> newComponents;
    ObservableCollection<Component> finalResult;
    /// <summary>
    /// Each is 1 or -1 and multiplies the coordinates as each file is read, so a value of -1
    /// mirrors that axis.
    /// </summary>
    int invertX, invertY;
    string fiducialRef;

    // Constructor
    public FileMatcher()
    {
      invertX = 1;
      invertY = 1;
    }

    // Does the comparison between the 2 loaded files
    public ObservableCollection<Component> Compare()
    {
      // Each call starts a new collection, so a second Compare shows only its own results.
      finalResult = new ObservableCollection<Component>();

      // A missing list counts as empty: with no old file every new part is ADD, and with no new
      // file every old part is REM.
      if (oldComponents == null)
        oldComponents = new List<Component>();

      if (newComponents == null)
        newComponents = new List<Component>();

      // for all newComponents: search in oldComponents
      checkForAdditionsAndModifications();

      // for all oldComponents: search in newComponents
      checkForRemovals();

      return finalResult;
    }

    // for all oldComponents: search in newComponents
    void checkForRemovals()
    {
      bool found;
      // Old parts matching a new part exactly ("---") or in name only ("MOD") are marked but not
      // added, because the addition pass already added the MOD part from the new list.
      foreach (Component oldElement in oldComponents)
      {
        found = false;
        foreach (Component newElement in newComponents)
        {
          if (isEquals(newElement, oldElement))
          {
            oldElement.CompareStatus = "---";
            found = true;
            break;
          }
          else if (isModified(newElement, oldElement))
          {
            oldElement.CompareStatus = "MOD";
            found = true;
            break;
          }
        }
        if (!found)
        {
          oldElement.CompareStatus = "REM";
          finalResult.Add(oldElement);
        }
      }
    }

    // for all newComponents: search in oldComponents
    void checkForAdditionsAndModifications()
    {
      bool found;
      foreach (Component newElement in newComponents)
      {
        found = false;
        foreach (Component oldElement in oldComponents)
        {
          // The fiducial part is always added, whatever its status, but only when the old list has
          // at least one part; with an empty old list it falls through to ADD.
          if (newElement.Name == fiducialRef)
          {
            finalResult.Add(newElement);
            found = true;
            break;
          }
          else if (isEquals(newElement, oldElement))
          {
            newElement.CompareStatus = "---";
            found = true;
            break;
          }
          else if (isModified(newElement, oldElement))
          {
            newElement.CompareStatus = "MOD";
            finalResult.Add(newElement);
            found = true;
            break;
          }
        }
        if (!found)
        {
          newElement.CompareStatus = "ADD";
          finalResult.Add(newElement);
        }
      }
    }


    /// <summary>
    /// Same part under isEquals-style matching but with a different position, package, rotation or
    /// value. Whether Equals matches by name depends on Component.
    /// </summary>
    bool isModified(Component comp1, Component comp2)
    {
      if (comp1.Equals(comp2))
      {
        if (comp1.XCoord != comp2.XCoord || comp1.YCoord != comp2.YCoord)
          return true;
        else if (comp1.Package != comp2.Package)
          return true;
        else if (comp1.Rotation != comp2.Rotation)
          return true;
        else if (comp1.Value != comp2.Value)
          return true;
      }
      return false;
    }

    /// <summary>
    /// True only when name, both coordinates, package, rotation and value all match.
    /// </summary>
    bool isEquals(Component comp1, Component comp2)
    {
      if (comp1.Name != comp2.Name)
        return false;
      else if (comp1.XCoord != comp2.XCoord || comp1.YCoord != comp2.YCoord)
        return false;
      else if (comp1.Package != comp2.Package)
        return false;
      else if (comp1.Rotation != comp2.Rotation)
        return false;
      else if (comp1.Value != comp2.Value)
        return false;
      else
        return true;
    }

    // Gets old file from its path
    public void loadOldFile(String filename)
    {
      // The invert settings are read again on each load, so a change in the view model takes
      // effect on the next file loaded.
      loadInvertParameters();
      oldComponents = getComponentsFromFile(filename);
    }

    //Gets new file from its path
    public void loadNewFile(String filename)
    {
      loadInvertParameters();
      newComponents = getComponentsFromFile(filename);
    }

    private void loadInvertParameters()
    {
      invertX = ViewModelFile.ViewModelFileInstance.InvertX;
      invertY = ViewModelFile.ViewModelFileInstance.InvertY;
    }

    /// Gets parameters components data from file
    private List<Component> getComponentsFromFile(String filename)
    {
      List<Component> tmpList = new List<Component>();
      String line;
      // An unopenable file is passed on to the caller rather than compared as an empty list.
      StreamReader file = new StreamReader(filename);

      while ((line = file.ReadLine()) != null)
      {
        if (line.Equals(""))
        {
          continue;
        }
        else
        {
          try
          {
            Component component = new Component(splitToArrayMNT(line), 0);
            component.XCoord = component.XCoord * invertX;
            component.YCoord = component.YCoord * invertY;
            tmpList.Add(component);
          }
          catch (Exception)
          {
            // A line that cannot be parsed, such as a header or footer, is skipped and reading
            // goes on with the next one.
            continue;
          }
        }
      }
      file.Close();
      return tmpList;
    }

    /// Makes a array of string splitting the line
    String[] splitToArrayMNT(String line)
    {
      // Runs of spaces are collapsed first so that a single-space separator splits column-aligned
      // files. For example "R1    10" becomes "R1 10".
      while (!(line.IndexOf("  ") == -1))
      {
        line = line.Replace("  ", " ");
      }
      String[] splitters = { Prefs.PrefsInstance.Separator };
      // StringSplitOptions.None keeps empty fields, so two separators in a row shift the later
      // columns.
      return line.Trim().Split(splitters, StringSplitOptions.None);
    }

    /// <summary>
    /// Only a part with exactly this name is treated as the fiducial during the comparison.
    /// </summary>
    internal void setFiducialComponent(string value)
    {
      fiducialRef = value;
    }
  }
}
