/*
 * Counts how many times each project, keyed by file name, has been saved, and tracks which project
 * is open. Only ProjectNumbers is written to JSON; the loaded project, its count and the loaded
 * flag are JsonIgnore and start fresh each run.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Visio
{
  public class JsonInfos : BaseINPC
  {
    private bool isProjectLoaded = false;
    private Dictionary<String, int> projectNumbers;
    private String loadedProject;
    private int loadedProjectNumbers;



    public Dictionary<String, int> ProjectNumbers
    {
      get
      {
        return projectNumbers;
      }

      set
      {
        projectNumbers = value;
      }
    }

    [JsonIgnore]
    public String LoadedProject
    {
      get
      {
        return loadedProject;
      }

      set
      {
        loadedProject = value;
        IsProjectLoaded = true;
        NotifyPropertyChanged("LoadedProject");
        // A project seen for the first time gets a count of 0 before the count is read.
        try
        {
          LoadedProjectNumbers = ProjectNumbers[loadedProject];
        }
        catch (KeyNotFoundException)
        {
          ProjectNumbers.Add(value, 0);
          LoadedProjectNumbers = ProjectNumbers[loadedProject];
        }
      }
    }

    [JsonIgnore]
    public int LoadedProjectNumbers
    {
      get
      {
        return loadedProjectNumbers;
      }

      set
      {
        loadedProjectNumbers = value;
        NotifyPropertyChanged("LoadedProjectNumbers");
      }
    }

    [JsonIgnore]
    public bool IsProjectLoaded
    {
      get
      {
        return isProjectLoaded;
      }

      set
      {
        isProjectLoaded = value;
        NotifyPropertyChanged("IsProjectLoaded");
      }
    }

    public JsonInfos()
    {
      ProjectNumbers = new Dictionary<string, int>();
      LoadedProject = "";
    }

    internal void IncrementProjectNumbers(string projectName)
    {
      if (LoadedProject.Equals(""))
        LoadedProject = projectName;
      // Increments the stored count of the open project, which need not be projectName; for
      // example a stored 3 becomes 4 and is shown in LoadedProjectNumbers.
      LoadedProjectNumbers = ++ProjectNumbers[LoadedProject];
    }

    public void CloseProject()
    {
      LoadedProject = "";
      // Must follow the line above, because setting LoadedProject always sets IsProjectLoaded to
      // true.
      IsProjectLoaded = false;
      LoadedProjectNumbers = 0;
    }
  }
}
