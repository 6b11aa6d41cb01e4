/*
 * A two-state Kalman filter follows one value and a bias on the rate fed to it, with extension
 * methods that gather components through a transform tree and a holder for a save file name. Each
 * Update first moves the estimate forward with the bias-corrected rate, then pulls it toward the
 * measurement by a gain taken from the covariance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App.Core {
    public class KalmanFilter {
        private float stateDecay;
        private float processNoise;
        private float measurementNoise;
        private float estimate;
        private float bias;
        private float rate;
        private float innovation;
        private float innovationVariance;
        private float[,] covariance = new float[2, 2];
        private float[] gain = new float[2];
        /// <summary>
        /// ResetState clears bias and covariance but not the estimate, so a new filter starts its
        /// estimate at 0 until SetEstimate seeds it.
        /// </summary>
        public KalmanFilter() {
            this.ResetState();
            this.SetDefaults();
        }
        public float Update(float measurement, float newRate, float deltaTime) {
            this.rate = newRate - this.bias;
            this.estimate += deltaTime * this.rate;
            // stateDecay acts as the per-second process noise of the estimate, while processNoise
            // on the next lines feeds the bias term.
            this.covariance[0, 0] += deltaTime * (deltaTime * this.covariance[1, 1] - this.covariance[0, 1] - this.covariance[1, 0] + this.stateDecay);
            this.covariance[0, 1] -= deltaTime * this.covariance[1, 1];
            this.covariance[1, 0] -= deltaTime * this.covariance[1, 1];
            this.covariance[1, 1] += this.processNoise * deltaTime;
            this.innovationVariance = this.covariance[0, 0] + this.measurementNoise;
            // Worked case from a reset filter with defaults and deltaTime 0.01: covariance[0,0]
            // becomes 0.008, innovation variance 0.00801, and gain[0] about 0.9988, so the
            // estimate nearly snaps to the measurement.
            this.gain[0] = this.covariance[0, 0] / this.innovationVariance;
            this.gain[1] = this.covariance[1, 0] / this.innovationVariance;
            this.innovation = measurement - this.estimate;
            this.estimate += this.gain[0] * this.innovation;
            this.bias += this.gain[1] * this.innovation;
            // Saved before the update because the lines below overwrite the first row while the
            // second row still needs its old values.
            float covariance00 = this.covariance[0, 0];
            float covariance01 = this.covariance[0, 1];
            this.covariance[0, 0] -= this.gain[0] * covariance00;
            this.covariance[0, 1] -= this.gain[0] * covariance01;
            this.covariance[1, 0] -= this.gain[1] * covariance00;
            this.covariance[1, 1] -= this.gain[1] * covariance01;
            return this.estimate;
        }

        public void SetEstimate(float value) {
            this.estimate = value;
        }

        /// <summary>
        /// Returns the residual from the latest Update, meaning measurement minus the predicted
        /// estimate.
        /// </summary>
        public float GetInnovation() {
            return this.innovation;
        }

        public void SetStateDecay(float value) {
            this.stateDecay = value;
        }

        public float GetStateDecay() {
            return this.stateDecay;
        }

        public void SetProcessNoise(float value) {
            this.processNoise = value;
        }

        public float GetProcessNoise() {
            return this.processNoise;
        }

        public void SetMeasurementNoise(float value) {
            this.measurementNoise = value;
        }

        public float GetMeasurementNoise() {
            return this.measurementNoise;
        }

        /// <summary>
        /// Leaves the estimate and the three noise settings untouched.
        /// </summary>
        public void ResetState() {
            this.bias = 0f;
            this.covariance[0, 0] = 0f;
            this.covariance[0, 1] = 0f;
            this.covariance[1, 0] = 0f;
            this.covariance[1, 1] = 0f;
        }

        public void SetDefaults() {
            this.stateDecay = 0.8f;
            this.processNoise = 5f;
            this.measurementNoise = 1E-05f;
        }
    }

    public static class ComponentExtensions
    {
        public static T[] GetAllComponents<T>(this Transform root) where T : Component
        {
            List<T> found = new List<T>();
            CollectComponents<T>(root, ref found);
            return found.ToArray();
        }

        public static T[] GetAllComponents<T>(this GameObject root) where T : Component
        {
            List<T> found = new List<T>();
            CollectComponents<T>(root.transform, ref found);
            return found.ToArray();
        }

        /// <summary>
        /// Walks depth-first, adding the current object before its children, so the root's
        /// component comes first; GetComponent adds at most one T per object.
        /// </summary>
        private static void CollectComponents<T>(Transform current, ref List<T> found) where T : Component
        {
            T component = current.GetComponent<T>();
            // The cast uses Unity's Object equality, so destroyed components count as null too.
            if ((UnityEngine.Object)component != null)
            {
                found.Add(component);
            }

            // Enumerating a Transform visits only direct children; the recursion reaches deeper
            // levels.
            foreach (Transform child in current)
            {
                CollectComponents<T>(child, ref found);
            }
        }
    }

    public class SaveFiles
    {
        /// <summary>
        /// A static field rather than a constant, so code can reassign the name at runtime.
        /// </summary>
        public static string SaveFileName = "SaveData.cjc";
    }
}
