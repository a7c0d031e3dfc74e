using UnityEngine;
using System.Linq;

// Feature: Calculation of special MVP points
// Preview needs update from MVPViewController class on "Extended menu" branch
// Assists: After point of another player
// Saves: Barrier touch (on hit)
// Break Points: Intercept catch (on catch)
// MVPs: Needs to be defined, but can be used directly by calling getters and setters
// Use-Case:
//  Active Player takes points, when not player on team is activeWinner, the value is 1, else 0

// Hierarchy: GameStatistics > Team > Players
// All classes are related to PlayerClass and BallEvents.

public class PlayerData : MonoBehaviour
{
    /// <summary>
    /// These counters are private with no accessors, so nothing outside this class can read them.
    /// </summary>
    private int assists = 0;
    private int saves = 0;

    private int breakPoints = 0;

    // Feature: Points, errors
    public int points { get; set; } = 0;
    public int unforcedErrors { get; set; } = 0;

    // Feature: MVP Points
    private int mvpPoints = 0;
    private int pointsOverTheBanks = 0;
    private int wallTouches = 0;
    private int jumps = 0;
    private int kilometres = 0;
    private int fastestShot = 0;
    private int highestShot = 0;
    private int ballTouches = 0;

    // Meta data for teams
    public int ID { get; set; }
    public string NAME { get; set; }
    /// <summary>
    /// Set by Team.addPlayer; null until the player is added to a team.
    /// </summary>
    public Team TEAM { get; set; }
}
