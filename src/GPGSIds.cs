/// <summary>
/// Holds achievement identifiers as string constants, one field per achievement, for use wherever
/// an achievement is unlocked or reported. Every value is its field name upper-cased, with the
/// lower-case achievement_ prefix replaced by ACHIEVEMENT_ID_, so a value can be worked out from
/// its field name. Because the fields are const, their strings are compiled into every caller that
/// uses them, and changing a value only takes effect once those callers are rebuilt.
/// </summary>
public static class GPGSIds
{

    public const string achievement_sharp_senses = "ACHIEVEMENT_ID_SHARP_SENSES";
    public const string achievement_street_race_soldier = "ACHIEVEMENT_ID_STREET_RACE_SOLDIER";
    public const string achievement_passin_through = "ACHIEVEMENT_ID_PASSIN_THROUGH";
    public const string achievement_street_race_cadet = "ACHIEVEMENT_ID_STREET_RACE_CADET";
    public const string achievement_hot_stuff = "ACHIEVEMENT_ID_HOT_STUFF";
    public const string achievement_justin_versus_the_yakuza = "ACHIEVEMENT_ID_JUSTIN_VERSUS_THE_YAKUZA";
    public const string achievement_expert_tuner = "ACHIEVEMENT_ID_EXPERT_TUNER";
    public const string achievement_automotive_aficionado = "ACHIEVEMENT_ID_AUTOMOTIVE_AFICIONADO";
    public const string achievement_taxi_driver = "ACHIEVEMENT_ID_TAXI_DRIVER";
    public const string achievement_up_in_smoke = "ACHIEVEMENT_ID_UP_IN_SMOKE";
    public const string achievement_hatchback_hotshot = "ACHIEVEMENT_ID_HATCHBACK_HOTSHOT";
    public const string achievement_low_rider = "ACHIEVEMENT_ID_LOW_RIDER";
    public const string achievement_see_ya_later_mel = "ACHIEVEMENT_ID_SEE_YA_LATER_MEL";
    public const string achievement_the_next_in_line = "ACHIEVEMENT_ID_THE_NEXT_IN_LINE";
    public const string achievement_street_pro = "ACHIEVEMENT_ID_STREET_PRO";
    public const string achievement_quick_clutch = "ACHIEVEMENT_ID_QUICK_CLUTCH";
    public const string achievement_import_expert = "ACHIEVEMENT_ID_IMPORT_EXPERT";
    public const string achievement_vanishing_point = "ACHIEVEMENT_ID_VANISHING_POINT";
    public const string achievement_make_it_rain = "ACHIEVEMENT_ID_MAKE_IT_RAIN";
    public const string achievement_give_it_a_boost = "ACHIEVEMENT_ID_GIVE_IT_A_BOOST";
    public const string achievement_down_the_road_i_go = "ACHIEVEMENT_ID_DOWN_THE_ROAD_I_GO";
    public const string achievement_there_aint_no_easy_run = "ACHIEVEMENT_ID_THERE_AINT_NO_EASY_RUN";
    public const string achievement_underground_rally = "ACHIEVEMENT_ID_UNDERGROUND_RALLY";
    public const string achievement_street_race_warrior = "ACHIEVEMENT_ID_STREET_RACE_WARRIOR";
    public const string achievement_car_buff = "ACHIEVEMENT_ID_CAR_BUFF";
    public const string achievement_street_race_veteran = "ACHIEVEMENT_ID_STREET_RACE_VETERAN";
    public const string achievement_au_revoir_shira_and_donte = "ACHIEVEMENT_ID_AU_REVOIR_SHIRA_AND_DONTE";
    public const string achievement_sayonara_haru_and_nana = "ACHIEVEMENT_ID_SAYONARA_HARU_AND_NANA";
    public const string achievement_fat_stacks = "ACHIEVEMENT_ID_FAT_STACKS";
    public const string achievement_master_machinist = "ACHIEVEMENT_ID_MASTER_MACHINIST";
    public const string achievement_gettin_paid = "ACHIEVEMENT_ID_GETTIN_PAID";
    public const string achievement_champion_racer = "ACHIEVEMENT_ID_CHAMPION_RACER";
    public const string achievement_street_race_czar = "ACHIEVEMENT_ID_STREET_RACE_CZAR";
    public const string achievement_hot_rodder = "ACHIEVEMENT_ID_HOT_RODDER";
    public const string achievement_lucky_driver = "ACHIEVEMENT_ID_LUCKY_DRIVER";
    public const string achievement_night_rider = "ACHIEVEMENT_ID_NIGHT_RIDER";
    public const string achievement_underground_clash = "ACHIEVEMENT_ID_UNDERGROUND_CLASH";
    public const string achievement_treacherous_racer = "ACHIEVEMENT_ID_TREACHEROUS_RACER";
    public const string achievement_speedy_racer = "ACHIEVEMENT_ID_SPEEDY_RACER";
    public const string achievement_automotive_engineer = "ACHIEVEMENT_ID_AUTOMOTIVE_ENGINEER";
    public const string achievement_burnin_rubber = "ACHIEVEMENT_ID_BURNIN_RUBBER";
    public const string achievement_underground_grand_prix = "ACHIEVEMENT_ID_UNDERGROUND_GRAND_PRIX";
    public const string achievement_reaction_time_legend = "ACHIEVEMENT_ID_REACTION_TIME_LEGEND";
    public const string achievement_home_mechanic = "ACHIEVEMENT_ID_HOME_MECHANIC";
    public const string achievement_grinding_gears = "ACHIEVEMENT_ID_GRINDING_GEARS";
    public const string achievement_justin_kristine_and_da_fly_live_to_see_another_day = "ACHIEVEMENT_ID_JUSTIN_KRISTINE_AND_DA_FLY_LIVE_TO_SEE_ANOTHER_DAY";
    public const string achievement_ready_to_rock = "ACHIEVEMENT_ID_READY_TO_ROCK";
    public const string achievement_canonball_runner = "ACHIEVEMENT_ID_CANONBALL_RUNNER";
    public const string achievement_motor_fancier = "ACHIEVEMENT_ID_MOTOR_FANCIER";
    public const string achievement_makin_paper = "ACHIEVEMENT_ID_MAKIN_PAPER";
    public const string achievement_vehicle_connoisseur = "ACHIEVEMENT_ID_VEHICLE_CONNOISSEUR";
    public const string achievement_celebrity_ace = "ACHIEVEMENT_ID_CELEBRITY_ACE";
    public const string achievement_smooth_shifter = "ACHIEVEMENT_ID_SMOOTH_SHIFTER";
    public const string achievement_thunder_road_warrior = "ACHIEVEMENT_ID_THUNDER_ROAD_WARRIOR";
    public const string achievement_auto_technician = "ACHIEVEMENT_ID_AUTO_TECHNICIAN";
    public const string achievement_fast_bullitt = "ACHIEVEMENT_ID_FAST_BULLITT";
    public const string achievement_muscle_master = "ACHIEVEMENT_ID_MUSCLE_MASTER";
    public const string achievement_this_nitro_nation = "ACHIEVEMENT_ID_THIS_NITRO_NATION";
    public const string achievement_goodbye_gwen = "ACHIEVEMENT_ID_GOODBYE_GWEN";
    public const string achievement_luxury_elite = "ACHIEVEMENT_ID_LUXURY_ELITE";
    public const string achievement_risky_motorist = "ACHIEVEMENT_ID_RISKY_MOTORIST";
    public const string achievement_hasta_la_vista_lola_and_ted = "ACHIEVEMENT_ID_HASTA_LA_VISTA_LOLA_AND_TED";
    public const string achievement_wont_back_down = "ACHIEVEMENT_ID_WONT_BACK_DOWN";
    public const string achievement_justin_meets_the_mexican_cartel = "ACHIEVEMENT_ID_JUSTIN_MEETS_THE_MEXICAN_CARTEL";
    public const string achievement_justin_and_the_french_connection = "ACHIEVEMENT_ID_JUSTIN_AND_THE_FRENCH_CONNECTION";
    public const string achievement_fully_loaded_ride = "ACHIEVEMENT_ID_FULLY_LOADED_RIDE";
    public const string achievement_justin_meets_kristine = "ACHIEVEMENT_ID_JUSTIN_MEETS_KRISTINE";
    public const string achievement_all_i_do_is_drive = "ACHIEVEMENT_ID_ALL_I_DO_IS_DRIVE";
    public const string achievement_dangerous_driver = "ACHIEVEMENT_ID_DANGEROUS_DRIVER";
}
