/// <summary>
/// Achievements of the first game variant. Backends go by the names.
/// </summary>
public enum AchievementListZD1
{
    achievement_break_the_system,
    achievement_eat_this,
    achievement_god,
    achievement_i_believe_i_can_fly,
    achievement_i_do_not_know_when_i_die,
    achievement_i_gave_birth_to_you_ill_kill_you,
    achievement_i_need_more_ammo,
    achievement_it_does_not_change_anything,
    achievement_legend,
    achievement_man_of_steel,
    achievement_now_lets_play
}
