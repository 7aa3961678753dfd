/*
 * Plain data describing a world map and the objects placed on it, each with a position,
 * destination map, text, icon, quest ids and an optional NPC id.
 */
using System;
using System.Collections.Generic;
using Common.Structs;

namespace Common
{
    public class WorldMapData
    {
        public Guid MapId;
        public int Index;
        public int Width;
        public int Height;
        public string Title;
        public string MapFile;
        
        public List<WorldMapObject> WorldMapObjects = [];
        public List<WorldMapObject> WorldMapStaticObjects = [];
    }
    
    public class WorldMapObject
    {
        public int X;
        public int Y;
        public Guid DestinationMapId;
        public string Text;
        public WorldMapIcon Icon;
        
        /// <summary>
        /// Unlike the map's object lists, these start null until assigned.
        /// </summary>
        public List<Guid> StartQuests;
        public List<Guid> EndQuests;
        
        //NPC
        public Guid? NPCId;
    }
}
