// The Rewired editor data, which lives in the Rewired Input Manager asset: players, map categories and actions,
// read from the game's RewiredConsts as Rewired's exporter wrote them (the map categories that bind each action and the
// custom controllers' elements: InputSystem.cs).
using System.Reflection;
using Rewired;
using Rewired.Dev;

namespace Host
{
    public static partial class GameScenes
    {
        public static void DefineInput()
        {
            foreach (FieldInfo f in typeof(RewiredConsts.Player).GetFields())
                ReInput.DefinePlayer((int)f.GetValue(null), f.GetCustomAttribute<PlayerIdFieldInfoAttribute>()?.friendlyName ?? f.Name);
            foreach (FieldInfo f in typeof(RewiredConsts.Category).GetFields())
                ReInput.DefineMapCategory((int)f.GetValue(null), f.Name);
            foreach (FieldInfo f in typeof(RewiredConsts.Action).GetFields())
            {
                var info = f.GetCustomAttribute<ActionIdFieldInfoAttribute>();
                ReInput.DefineAction((int)f.GetValue(null), f.Name, MapCategoryOf(f.Name));
                if (info != null && info.friendlyName != f.Name) ReInput.DefineAction((int)f.GetValue(null), info.friendlyName);
            }
            DefineCustomControllers();
        }

        public static void LoadInput(string path) { LoadInputFromGamepad(path); }
    }
}
