using System.Collections.Generic;
using UnityEngine;

using System;

using Random = UnityEngine.Random;
using System.Xml.Serialization;

// Feature 00 (lowest level class): Teams
// Provides teams and access to their credentials
// Feature 01: MVP calculation

// Hierarchy: GameStatistics > Team > Players
// All classes are related to PlayerClass and BallEvents.

public class Team
{
    public int ID { get; }
    public string NAME { get; set; }

    public Team(int id)
    {
        ID = id;
    }

    private int points;
    private bool winner;
    private List<PlayerData> PLAYERS = new List<PlayerData>();

    public void addPlayer(PlayerData player)
    {
        // Links the player back to its team; adding the same player twice lists it twice.
        player.TEAM = this; // set reference to team class in player data class
        PLAYERS.Add(player);
    }

    public void addAPoint()
    {
        points += 1;
    }

    public int getPoints()
    {
        return this.points;
    }

    public bool hasActiveWinner()
    {
        return this.winner;
    }
   
    public void setWinner(bool bWinner)
    {
        this.winner = bWinner;
    }

    public void resetPoints()
    {
        this.points = 0;
        this.winner = false;
    }
}

public class GameStatistics : MonoBehaviour
{
    Team TEAM_1, TEAM_2;
    GameManagerClass GM;

    private void Awake()
    {
        GM = GetComponent<GameManagerClass>();
        TEAM_1 = new Team(1);
        TEAM_2 = new Team(2);
    }

    void Start()
    {
        
    }

    // Returns Team Class Instance on the basis of their ID
    // Returns null on invalid ID value
    // Call e.g.: gameStats.getTeam(2).addPlayer(MONKEY_PLAYER_CLASS);
    public Team getTeam(int id)
    {
        // The returns cannot throw, so the catch never runs; an ID other than 1 or 2 returns null.
        try
        {
            if (id == 1)
            {
                return TEAM_1;
            }
            else if (id == 2)
            {
                return TEAM_2;
            }
        }
        catch (Exception)
        {
            throw new Exception ("ID is out of range!");
        }

        return null;
    }

    // BallScore until server sync
    public void displayPoints()
    {
        // Only one team holds the winner flag at a time, so only one branch shows the score;
        // nothing is shown before the first rally.
        if (TEAM_1.hasActiveWinner())
        {
            GM.setAndShowPointsTemporary(1,  TEAM_1.getPoints().ToString() + " : " + TEAM_2.getPoints().ToString());
        }

        else if (TEAM_2.hasActiveWinner())
        {
            GM.setAndShowPointsTemporary(2,  TEAM_1.getPoints().ToString() + " : " + TEAM_2.getPoints().ToString());
        }
    }

    public void resetGameStatistics()
    {
        // Clears points and winner flags but keeps the players in their teams.
        TEAM_1.resetPoints();
        TEAM_2.resetPoints();
    }
}
