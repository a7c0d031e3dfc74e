/*
 * An ML-Agents agent that watches the ball. Initialize caches the ball's Rigidbody2D and the
 * academy's environment parameters. Actions and episode start only call the base class, and
 * Heuristic is empty.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;

public class PlayerClassAI : Agent
{
    Rigidbody2D ballRigidbody;
    EnvironmentParameters defaultParameters;

    [SerializeField]
    GameObject ball;

    public override void Initialize()
    {
        ballRigidbody = ball.GetComponent<Rigidbody2D>();
        defaultParameters = Academy.Instance.EnvironmentParameters;
    }

    public override void CollectObservations(VectorSensor sensor)
    {
        // A Vector2 velocity plus a Vector3 position gives five observation values per step.
        sensor.AddObservation(ballRigidbody.velocity);
        sensor.AddObservation(ball.transform.position);
    }

    public override void OnActionReceived(float[] vectorAction)
    {
        base.OnActionReceived(vectorAction);
    }

    public override void Heuristic(float[] actionsOut)
    {
        
    }

    public override void OnEpisodeBegin()
    {
        base.OnEpisodeBegin();
    }  

}
