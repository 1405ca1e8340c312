/*
 * Holds the current operator and batch on one lazily created shared instance, calling
 * NotifyPropertyChanged with the property name whenever either value is set.
 */
using System;
using System.IO.Compression;using System.Linq;using System.Net;using System.Net.Mail;using System.Windows;using CsvHelper;using Newtonsoft.Json;

namespace Visio {
  public class Utility : BaseINPC {
    static Utility utilityInstance;
    public static Utility UtilityInstance {
      get {
        if(utilityInstance == null) {
          utilityInstance = new Utility();

        }
        return utilityInstance;
      }
    }

    string batch;
    string operatore;

    public String Operatore {
      get => operatore;
      set {
        operatore = value;
        NotifyPropertyChanged("Operatore");
      }
    }

    public String Batch {
      get => batch;

      set {
        batch = value;
        NotifyPropertyChanged("Batch");
      }
    }

    /// <summary>
    /// The private constructor leaves UtilityInstance as the only way outside the class to obtain
    /// an instance.
    /// </summary>
    Utility() {
      
     
    }
  }
}
