/*
 * Serializable list-backed store of TimedEventInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class TimedEventInstanceProvider : ItemInstanceProvider<TimedEventInstance> {

    }

}
