public partial class gameSystem {

// 定数
// The key numbers run KEY_DIR_n = n + 12 (gameSystem.26.cs); the names past 31 follow the same enum.
public const int KEY_DIR_15 = 27;
public const int KEY_DIR_20 = 32;
public const int KEY_DIR_22 = 34;
public const int KEY_DIR_23 = 35;
public const int KEY_DIR_24 = 36;
public const int KEY_DIR_27 = 39;
public const int KEY_DIR_29 = 41;
public const int KEY_DIR_30 = 42;
public const int KEY_DIR_31 = 43;
public const int KEY_DIR_SC_DN = 45;
public const int KEY_DIR_MENU = 46;
public const int KEY_DIR_ASTER = 47;
public const int KEY_DIR_MOVE = 49;
public const int KEY_DIR_ANA_ALL2 = 51;
public const int KEY_DIR_ANA_ALL3 = 52;
public const int KEY_DIR_ANA_ALL4 = 53;
public const int KEY_SENSOR_INIT = 54;
public const int KEY_DIR_ALL = 55;
public const int KEY_DIR_MAX = 56;

// Key bits: bit n is key number n (1 up, 8 down, 0x40 right, 0x80 left, 0x100 soft key 1,
// 0x200 soft key 2, 0x400 select, bits 12-21 the number keys).
public const long _KEY_DIR_0 = 1L << KEY_DIR_0;
public const long _KEY_DIR_1 = 1L << KEY_DIR_1;
public const long _KEY_DIR_2 = 1L << 14;
public const long _KEY_DIR_3 = 1L << KEY_DIR_3;
public const long _KEY_DIR_4 = 1L << KEY_DIR_4;
public const long _KEY_DIR_5 = 1L << KEY_DIR_5;
public const long _KEY_DIR_6 = 1L << KEY_DIR_6;
public const long _KEY_DIR_8 = 1L << KEY_DIR_8;
public const long _KEY_DIR_9 = 1L << KEY_DIR_9;
public const long _KEY_DIR_14 = 1L << KEY_DIR_14;
public const long _KEY_DIR_15 = 1L << KEY_DIR_15;
public const long _KEY_DIR_17 = 1L << KEY_DIR_17;
public const long _KEY_DIR_21 = 1L << KEY_DIR_21;
public const long _KEY_DIR_SC_UP = 1L << KEY_DIR_SC_UP;
public const long _KEY_DIR_SC_DN = 1L << KEY_DIR_SC_DN;
public const long _KEY_DIR_MENU = 1L << KEY_DIR_MENU;
public const long _KEY_DIR_MOVE = 1L << KEY_DIR_MOVE;
public const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;
public const long _KEY_DIR_ANA_ALL3 = 1L << KEY_DIR_ANA_ALL3;
public const long _KEY_DIR_ANA_ALL4 = 1L << KEY_DIR_ANA_ALL4;
public const long _KEY_DIR_NUM = 0x3FF000L;
public const long _KEY_DIR_SOFT1 = 0x100L;
public const long _KEY_DIR_SELECT = 0x400L;
public const long DEF_KEY_MOVE = 0xC9L;

// Button states of sys_button_set_idx and key_on_proc.
public const int SYS_KEY_BUTTON_OFF = 0x0200;
public const int SYS_KEY_BUTTON_MOVE = 0x0300;
public const int SYS_KEY_BUTTON_MOVE_END = 0x0400;
// Smallest touch area in pixels (sys_key_req widens smaller ones).
public const int USER_KEY_BUTTON_MAX = 64;

public const float PI = 3.14159265f;
public const int BFIXED = 4096;
// Half a turn in the 4096 fixed point of _atan2.
public const int search_fixpi = 12867;
// Widths of the cardinal and diagonal sectors of the analogue stick, in 4096ths of a turn.
public const int E_DIR_4DIR = 512;
public const int E_DIR_8DIR = 512;

public const int KEY_PAUSE = 24;
// Button slots of the title screen's Contact and Facebook buttons (joyTrg bits 22 and 23).
public const int KEY_LADDER = 22;
public const int KEY_MANUVA = 23;
// Touch events kept per frame in sys_touch_on_buff.
public const int SYS_TOUCH_MAX = 32;
// Rows of touch_posi_work, one per tracked finger.
public const int TOUCH_CTRL_MAX = 3;

// Accessory item numbers that add to the hit counter (+4, +6, +8, as 206-208 in skl_combo_num_add).
public enum ACE_NO {
	ACE_KAI_SP = 206,
	ACE_KAIS_SP = 207,
	ACE_KAIC_SP = 208,
}

// Attack kinds in column 3 of skill_data_tbl (the attack-skill codes 13, 11, 8, 6).
public enum ATUEKINOU {
	AT_NORMAL = 13,
	AT_DRAINHP = 11,
	AT_DRAINSP = 8,
	AT_CONFUSION = 6,
}

// Columns of monster_dat_tbl.
public enum MONSTER_STATUS {
	IDX_TYPE = 1,
	IDX_EV_TBL = 17,
}

// Results of drag_ctrl; 0 and 1 are drag_mode_t (held, dragging).
public enum retDrag {
	UNDETERMINED = -1,
	FLICK_DOWN = 2,
	FLICK_UP = 3,
	FLICK_RIGHT = 4,
	FLICK_LEFT = 5,
	REQUEST = 6,
}

public enum drag_mode_t {
	NONE = 0,
	MOVE = 1,
}

}
