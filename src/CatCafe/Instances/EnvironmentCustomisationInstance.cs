/*
 * Serializable record of the chosen floor and wall IDs. A new instance starts with fixed default
 * IDs.
 */
using System;
using Zenject;

namespace CatCafe.Instances {

    [Serializable]
    public class EnvironmentCustomisationInstance
    {
        public string FloorID;
        public string WallID;

        public EnvironmentCustomisationInstance()
        {
            FloorID = "FURN_018";
            WallID = "FURN_023";
        }
    }
}
