/*
 * Two environments, Sandbox 0 and Production 1, with Sandbox as the default.
 */
using UnityEngine;
 
namespace com{ namespace adjust{ namespace sdk{

        public enum AdjustEnvironment {
          Sandbox,
          Production
        }
}}}
