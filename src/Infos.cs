/*
 * Holds application information for binding: the deployed version, a board value, remembered user
 * choices and the project-usage record kept in a JsonInfos. The constructor loads that record from
 * conf\infos.json under the working directory if the file exists. SaveProjectsState raises the
 * count for a project and writes the whole record back to that file. LoadProject only selects
 * which project's count is shown.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Deployment;
using System.Deployment.Application;


namespace Visio
{
  public class Infos : BaseINPC
  {
    private bool isProjectLoaded = false;
    bool rememberChoiceRefs = false;
    bool rememberChoiceSave = false;
    string firmwareInfo;
    string boardInfo;
    string selectedChoiceRefs;
    string selectedChoiceSave;

    public bool IsProjectLoaded
    {
      get
      {
        // Keeps no state of its own: reads and writes go to JsonInfosInstance, which is replaced
        // when the JSON file is read.
        return JsonInfosInstance.IsProjectLoaded;
      }

      set
      {
        JsonInfosInstance.IsProjectLoaded = value;

        NotifyPropertyChanged("IsProjectLoaded");
      }
    }

    public String FirmwareInfo
    {
      get
      {
        return firmwareInfo;
      }

      set
      {
        firmwareInfo = value;
      }
    }

    public String BoardInfo
    {
      get
      {
        return boardInfo;
      }

      set
      {
        boardInfo = value;
      }
    }

    public string SelectedChoiceRefs
    {
      get
      {
        return selectedChoiceRefs;
      }

      set
      {
        selectedChoiceRefs = value;
      }
    }

    public string SelectedChoiceSave
    {
      get
      {
        return selectedChoiceSave;
      }

      set
      {
        selectedChoiceSave = value;
      }
    }




    public event EventHandler<GenericEventArgs> OnFirmwareInfo;
    public event EventHandler<GenericEventArgs> OnBoardInfo;
    public JsonInfos JsonInfosInstance { get; set; }
    public bool RememberChoiceRefs { get => rememberChoiceRefs; set => rememberChoiceRefs = value; }
    public bool RememberChoiceSave { get => rememberChoiceSave; set => rememberChoiceSave = value; }

    // Constructor
    public Infos()
    {
      String s;
      s = "conf\\infos.json";      
      JsonInfosInstance = new JsonInfos();
      if (!Directory.Exists("conf"))
      {
        Directory.CreateDirectory("conf");
      }
      if (File.Exists(s))
      {
        // A file found here replaces the fresh JsonInfos made above; otherwise that new one, with
        // its empty counts, is kept.
        JsonInfosInstance = JsonConvert.DeserializeObject<JsonInfos>(File.ReadAllText(s));
      }
      firmwareInfo = "";
      try
      {
        // CurrentDeployment throws InvalidDeploymentException when the program was not started as
        // a ClickOnce deployment, for example when run straight from a build folder.
        firmwareInfo = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
      }
      catch (InvalidDeploymentException)
      {
        firmwareInfo = "not installed";
      }
      boardInfo = "1";
      NotifyPropertyChanged("FirmwareInfo");
      NotifyPropertyChanged("BoardInfo");
    }

    public void LoadProject(String project)
    {
      // Only the file name is kept, so same-named projects in different folders share one count.
      JsonInfosInstance.LoadedProject = Path.GetFileName(project);
    }

    public void SaveProjectsState(String projectName)
    {
      JsonInfosInstance.IncrementProjectNumbers(Path.GetFileName(projectName));
      String s;
      String n;
      s = "conf\\infos.json";
      n = JsonConvert.SerializeObject(JsonInfosInstance);
      File.WriteAllText(s, n);
    }    
  }
}
