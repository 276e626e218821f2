/*
 * Serializable item that carries which minigame it starts; its serialization hooks are overridden
 * with empty bodies, so they do nothing here.
 */
using System;
using CatCafe.Data;
using CatCafe.Behaviours;
using CatCafe.Enums;

namespace CatCafe.Instances
{
    [Serializable]
    public class MinigameInitiatorInstance : ItemInstance
    {
	    public MinigameType MinigameType;
	    
		public MinigameInitiatorInstance() : base() { }
	    public override void OnBeforeSerialize() { }
		public override void OnAfterDeserialize() { }
	}
}
