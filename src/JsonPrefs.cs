/*
 * Holds a snapshot of user settings as plain properties with no change notification: camera and
 * COM names, measurement unit, jog step and limits, X and Y multipliers, zero offsets, step
 * values, grayscale and hue warning and error scores, and the gym queue. ExportFromPrefs fills a
 * new one from the live Prefs singleton, the constructor sets starting values and RestoreDefault
 * resets an existing one in place. Both the constructor and RestoreDefault read the default zoom
 * from the Camera singleton, so that object must be reachable whenever one is built or reset.
 */
using System;
using System.Collections.Generic;

namespace Visio
{
  public class JsonPrefs 
  {
    private String markerUri;
    private String cameraName;
    private String comName;
    private String measurementUnit;
    private double multiplierX;
    private double multiplierY;
    private double maxJogX;
    private double maxJogY;
    private int offsetZeroX;
    private int offsetZeroY;
    private int shotDelay;
    private double jogMovement;
    private bool isGym;
    /// <summary>
    /// Each entry is a double array; the order of entries is kept when copied from Prefs.
    /// </summary>
    private Queue<double[]> gymQueue;
    private double zoom;

    /// <summary>
    /// The four StepRec values start at 0 and are set straight on their fields in the constructor
    /// and RestoreDefault, which has the same effect as their plain setters.
    /// </summary>
    private int stepRecSx;
    private int stepRecDx;
    private int stepRecUp;
    private int stepRecDown;

    /// <summary>
    /// Warning scores default to 5000 and error scores to 10000, so each warning threshold starts
    /// at half of its error threshold.
    /// </summary>
    private double grayscaleWarningScore;
    private double hueWarningScore;
    private double grayscaleErrorScore;
    private double hueErrorScore;

    private bool automaticallyCompareComponents;
    private bool automaticMoveOnFidRef;

    public String MarkerUri
    {
      get
      {
        return markerUri;
      }

      set
      {
        markerUri = value;
      }
    }

    public String CameraName
    {
      get
      {
        return cameraName;
      }

      set
      {
        cameraName = value;
      }
    }

    public double MultiplierX
    {
      get
      {
        return multiplierX;
      }

      set
      {
        multiplierX = value;
      }
    }

    public double MultiplierY
    {
      get
      {
        return multiplierY;
      }

      set
      {
        multiplierY = value;
      }
    }

    public double JogMovement
    {
      get
      {
        return jogMovement;
      }

      set
      {
        jogMovement = value;
      }
    }

    public double MaxJogX
    {
      get
      {
        return maxJogX;
      }

      set
      {
        maxJogX = value;
      }
    }

    public double MaxJogY
    {
      get
      {
        return maxJogY;
      }

      set
      {
        maxJogY = value;
      }
    }

    public Queue<double[]> GymQueue
    {
      get
      {
        return gymQueue;
      }

      set
      {
        gymQueue = value;
      }
    }

    public String ComName
    {
      get
      {
        return comName;
      }

      set
      {
        comName = value;
      }
    }

    public string MeasurementUnit
    {
      get
      {
        return measurementUnit;
      }

      set
      {
        measurementUnit = value;
      }
    }

    public int OffsetZeroX
    {
      get
      {
        return offsetZeroX;
      }

      set
      {
        offsetZeroX = value;
      }
    }

    public int OffsetZeroY
    {
      get
      {
        return offsetZeroY;
      }

      set
      {
        offsetZeroY = value;
      }
    }

    public int ShotDelay
    {
      get
      {
        return shotDelay;
      }

      set
      {
        shotDelay = value;
      }
    }

    public double Zoom
    {
      get
      {
        return zoom;
      }

      set
      {
        zoom = value;
      }
    }

    public int StepRecSx
    {
      get
      {
        return stepRecSx;
      }

      set
      {
        stepRecSx = value;
      }
    }

    public int StepRecDx
    {
      get
      {
        return stepRecDx;
      }

      set
      {
        stepRecDx = value;
      }
    }

    public int StepRecUp
    {
      get
      {
        return stepRecUp;
      }

      set
      {
        stepRecUp = value;
      }
    }

    public int StepRecDown
    {
      get
      {
        return stepRecDown;
      }

      set
      {
        stepRecDown = value;
      }
    }

    public double GrayscaleWarningScore
    {
      get
      {
        return grayscaleWarningScore;
      }

      set
      {
        grayscaleWarningScore = value;
      }
    }

    public double HueWarningScore
    {
      get
      {
        return hueWarningScore;
      }

      set
      {
        hueWarningScore = value;
      }
    }

    public double GrayscaleErrorScore
    {
      get
      {
        return grayscaleErrorScore;
      }

      set
      {
        grayscaleErrorScore = value;
      }
    }

    public double HueErrorScore
    {
      get
      {
        return hueErrorScore;
      }

      set
      {
        hueErrorScore = value;
      }
    }

    public bool AutomaticMoveOnFidRefSet
    {
      get
      {
        return automaticMoveOnFidRef;
      }

      set
      {
        automaticMoveOnFidRef = value;
      }
    }

    public bool AutomaticallyCompareComponents
    {
      get
      {
        return automaticallyCompareComponents;
      }

      set
      {
        automaticallyCompareComponents = value;
      }
    }

    /// <summary>
    /// Gives every property a starting value except AutomaticallyCompareComponents, which stays at
    /// the bool default of false.
    /// </summary>
    public JsonPrefs()
    {
      CameraName = "";
      ComName = "";
      MeasurementUnit = "mm";
      JogMovement = 0.1;
      // Both multipliers start equal, so X and Y use the same scale until one is changed.
      MultiplierX = 5.335;
      MultiplierY = 5.335;
      MaxJogX = 9999.9;
      MaxJogY = 9999.9;
      MarkerUri = "images/markerXBig.png";
      GymQueue = new Queue<double[]>();
      ShotDelay = 5;
      Zoom = Camera.CameraInstance.defZoom;

      OffsetZeroX = OffsetZeroY = 0;
      stepRecSx = stepRecDx = stepRecUp = stepRecDown = 0;

      GrayscaleWarningScore = HueWarningScore = 5000;
      GrayscaleErrorScore = HueErrorScore = 10000;

      AutomaticMoveOnFidRefSet = false;
    }

    /// <summary>
    /// Builds a new JsonPrefs from the current Prefs values so the settings can be stored apart
    /// from the live object; each property it copies overwrites the constructor's starting value.
    /// </summary>
    public static JsonPrefs ExportFromPrefs()
    {
      JsonPrefs tmp = new JsonPrefs();
      tmp.CameraName = Prefs.PrefsInstance.CameraName;
      tmp.JogMovement = Prefs.PrefsInstance.JogMovement;
      tmp.MultiplierX = Prefs.PrefsInstance.MultiplierX;
      tmp.MultiplierY = Prefs.PrefsInstance.MultiplierY;
      tmp.MaxJogX = Prefs.PrefsInstance.MaxJogX;
      tmp.MaxJogY = Prefs.PrefsInstance.MaxJogY;
      tmp.MarkerUri = Prefs.PrefsInstance.MarkerUri;
      tmp.ComName = Prefs.PrefsInstance.ComName;
      tmp.MeasurementUnit = Prefs.PrefsInstance.MeasurementUnit;
      tmp.OffsetZeroX = Prefs.PrefsInstance.OffsetZeroX;
      tmp.OffsetZeroY = Prefs.PrefsInstance.OffsetZeroY;
      tmp.ShotDelay = Prefs.PrefsInstance.ShotDelay;
      tmp.Zoom = Prefs.PrefsInstance.Zoom;
      tmp.StepRecSx = Prefs.PrefsInstance.StepRecSx;
      tmp.StepRecDx = Prefs.PrefsInstance.StepRecDx;
      tmp.StepRecUp = Prefs.PrefsInstance.StepRecUp;
      tmp.StepRecDown = Prefs.PrefsInstance.StepRecDown;
      tmp.HueWarningScore = Prefs.PrefsInstance.HueWarningScore;
      tmp.GrayscaleWarningScore = Prefs.PrefsInstance.GrayscaleWarningScore;
      tmp.GrayscaleErrorScore = Prefs.PrefsInstance.GrayscaleErrorScore;
      tmp.HueErrorScore = Prefs.PrefsInstance.HueErrorScore;
      tmp.AutomaticMoveOnFidRefSet = Prefs.PrefsInstance.AutomaticMoveOnFidRefSet;
      tmp.AutomaticallyCompareComponents = Prefs.PrefsInstance.AutomaticallyCompareComponents;

      // The queue is new, but each double[] is added by reference, so later changes to an array's
      // elements show in both Prefs and this copy.
      foreach (double[] d in Prefs.PrefsInstance.GymQueue)
      {
        tmp.GymQueue.Enqueue(d);
      }
      return tmp;
    }

    /// <summary>
    /// Resets this instance in place rather than making a new one, so existing references to it see
    /// the defaults; JogMovement becomes 1 and the multipliers 5.33, while the constructor sets 0.1
    /// and 5.335.
    /// </summary>
    public void RestoreDefault()
    {
      CameraName = "";
      JogMovement = 1;
      MultiplierX = 5.33;
      MultiplierY = 5.33;
      MaxJogX = 9999.9;
      MaxJogY = 9999.9;
      MarkerUri = "images/markerXBig.png";
      // A new empty queue is assigned, so any earlier queue object that others still hold keeps
      // its entries.
      GymQueue = new Queue<double[]>();
      ComName = "";
      MeasurementUnit = "mm";
      OffsetZeroY = OffsetZeroX = 0;
      // Set through the field, with the same effect as the ShotDelay setter.
      shotDelay = 5;
      Zoom = Camera.CameraInstance.defZoom;

      stepRecSx = stepRecDx = stepRecUp = stepRecDown = 0;

      GrayscaleWarningScore = HueWarningScore = 5000;
      GrayscaleErrorScore = HueErrorScore = 10000;

      AutomaticMoveOnFidRefSet = false;
      // Unlike the constructor, this sets AutomaticallyCompareComponents to false explicitly.
      AutomaticallyCompareComponents = false;
    }
  }
}
