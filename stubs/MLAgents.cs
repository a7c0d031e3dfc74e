// Stand-in for the ML-Agents package: no trainer and no model. Each physics step is a decision
// step: OnEpisodeBegin before the first, then the agent's observations, Heuristic and
// OnActionReceived. Called members only.
using System.Collections.Generic;
using Unity.MLAgents.Sensors;
using UnityEngine;

namespace Unity.MLAgents
{
    public class Agent : MonoBehaviour
    {
        bool initialized, episodeBegun;
        IReadOnlyList<float> observations = new float[0];

        public virtual void Initialize()
        {
        }

        public virtual void OnEpisodeBegin()
        {
        }

        public virtual void CollectObservations(VectorSensor sensor)
        {
        }

        public virtual void Heuristic(float[] actionsOut)
        {
        }

        public virtual void OnActionReceived(float[] vectorAction)
        {
        }

        /// <summary>The last decision step's observations.</summary>
        public IReadOnlyList<float> GetObservations()
        {
            return observations;
        }

        void OnEnable()
        {
            if (!initialized)
            {
                initialized = true;
                Initialize();
            }
        }

        void FixedUpdate()
        {
            if (!episodeBegun)
            {
                episodeBegun = true;
                OnEpisodeBegin();
            }
            var sensor = new VectorSensor();
            CollectObservations(sensor);
            observations = sensor.observations;
            // The buffer is always empty here, so Heuristic and OnActionReceived get no action
            // slots, while ML-Agents sizes the actions from the behaviour's action spec.
            var actions = new float[0];
            Heuristic(actions);
            OnActionReceived(actions);
        }
    }

    public class Academy
    {
        public static Academy Instance { get; } = new Academy();
        public EnvironmentParameters EnvironmentParameters { get; } = new EnvironmentParameters();
    }

    public class EnvironmentParameters
    {
    }
}

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        internal readonly List<float> observations = new List<float>();

        public void AddObservation(Vector2 observation)
        {
            observations.Add(observation.x);
            observations.Add(observation.y);
        }

        public void AddObservation(Vector3 observation)
        {
            observations.Add(observation.x);
            observations.Add(observation.y);
            observations.Add(observation.z);
        }
    }
}
