/*
 * Adds fields to the nested GameLib class: a Unity GameObject, a two-entry int array and two
 * flags.
 */
using UnityEngine;

public partial class gameSystem
{
    public partial class GameLib
    {
        /// <summary>
        /// Every new GameLib creates an empty GameObject in the active Unity scene through this
        /// initializer.
        /// </summary>
        public GameObject debug_mini_map_camera = new GameObject();	// view of the mini-map markers
        public int[] map_size = new int[2];
        public bool fa_tuika_dam_que_flg;
        public bool fa_tuika_dam_skl_flg;
    }
}
