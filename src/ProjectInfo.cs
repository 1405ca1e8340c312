/*
 * Holds a project's descriptive and positional data: name, operator, batch, fiducial and zero
 * coordinates, board grid counts and board size. Most values are plain properties, and FillDetails
 * sets the ones gathered together in a single call. Only Operatore and Batch raise property
 * notifications. JSON attributes on the board dimensions decide what Newtonsoft.Json does when
 * those values are absent.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Newtonsoft.Json;

namespace Visio
{
    public class ProjectInfo : BaseINPC
    {
        private int nBoardsX;
        private int nBoardsY;
        private string operatore;
        private string batch;
        private string name;
        private DateTime timestamp;
        private double fidX;
        private double fidY;
        private double zeroX;
        private double zeroY;
        private double zeroX2;
        private double zeroY2;
        private List<double> zeroesX;
        private List<double> zeroesY;
        private List<double> fiducialsX;
        private List<double> fiducialsY;
        private bool fidSet;
        private bool zeroSet;
        private int boardHeight;
        private int boardWidth;

        public string Operatore { get => operatore; set { operatore = value; NotifyPropertyChanged("Operatore"); } }
        public DateTime Timestamp { get => timestamp; set => timestamp = value; }
        public double FidX { get => fidX; set => fidX = value; }
        public double FidY { get => fidY; set => fidY = value; }
        public double ZeroX { get => zeroX; set => zeroX = value; }
        public double ZeroY { get => zeroY; set => zeroY = value; }
        public string Batch { get => batch; set { batch = value; NotifyPropertyChanged("Batch"); } }
        public string Name { get => name; set => name = value; }
        public double ZeroX2 { get => zeroX2; set => zeroX2 = value; }
        public double ZeroY2 { get => zeroY2; set => zeroY2 = value; }
        public List<double> ZeroesX { get => zeroesX; set => zeroesX = value; }
        public List<double> ZeroesY { get => zeroesY; set => zeroesY = value; }
        public int NBoardsX { get => nBoardsX; set => nBoardsX = value; }
        public int NBoardsY { get => nBoardsY; set => nBoardsY = value; }
        public bool FidSet { get => fidSet; set => fidSet = value; }
        public bool ZeroSet { get => zeroSet; set => zeroSet = value; }
        public List<double> FiducialsX { get => fiducialsX; set => fiducialsX = value; }
        public List<double> FiducialsY { get => fiducialsY; set => fiducialsY = value; }
        /// <summary>
        /// With Populate, a JSON document lacking BoardHeight deserializes to the DefaultValue of
        /// 0. Serialization still writes the value, since Ignore is not set.
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int BoardHeight { get => boardHeight; set => boardHeight = value; }

        /// <summary>
        /// Same handling as BoardHeight, so a file without a width loads as 0.
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int BoardWidth { get => boardWidth; set => boardWidth = value; }

        /// <summary>
        /// Raises notifications for Operatore and Batch, both still null, as soon as the object is
        /// built.
        /// </summary>
        public ProjectInfo() { NotifyPropertyChanged("Operatore"); NotifyPropertyChanged("Batch"); }
        /// <summary>
        /// Sets every property except Timestamp, FidX, FidY, ZeroX, ZeroY, ZeroX2 and ZeroY2, which
        /// keep their prior values.
        /// </summary>
        public void FillDetails(string name, string operatore, string batch, List<double>fiducialsX, List<double>fiducialsY, List<double>zeroesX, List<double> zeroesY, int nBoardsX, int nBoardsY, bool fidS, bool zeroS, Size boardSize)
        {
            Name = name;
            Operatore = operatore;
            Batch = batch;
            // The lists are assigned by reference, so later changes to the caller's lists show up
            // here.
            FiducialsX = fiducialsX;
            FiducialsY = fiducialsY;
            ZeroesX = zeroesX;
            ZeroesY = zeroesY;
            NBoardsX = nBoardsX;
            NBoardsY = nBoardsY;
            FidSet = fidS;
            ZeroSet = zeroS;
            // The casts truncate toward zero: a Size of 120.9 by 80.4 gives boardWidth 120 and
            // boardHeight 80.
            boardHeight = (int)boardSize.Height;
            boardWidth = (int)boardSize.Width;
        }
    }
}
