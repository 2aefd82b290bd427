/*
 * Keeps a de-duplicated list of numeric increments and exposes it as a choice property whose
 * selected item is the current increment. The constructor validates the list and builds the choice
 * around a LocalObservableList, with the item at index 0 selected. SetIncrements later replaces
 * the list contents in place, so the same choice keeps serving the new values.
 * IsCompatibleWithResolution checks every current increment against a given resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
     public class PredefinedStrategy<T> : BaseIncrementerStrategy<T>, IIncrementer<T>, IDisposable where T : IComparable
    {
        /// <summary>
        /// The same list object is passed into the ChoiceValue in Initialize, so swapping its
        /// contents in SetIncrements also changes the choice's available values.
        /// </summary>
        private LocalObservableList<T> _incrementsList;

        /// <summary>
        /// Gets the list of values that this incrementer can increment or decrements.
        /// </summary>
        public IChoiceProperty<T> Increments => _increments;

        /// <summary>
        /// Gets or sets the resolution. In this case, setting resolution will have no effect and getting it will throw.
        /// The resolution is not managed in Incrementer strategy anymore since it is possible to set the resolution from an external number to different value compared to increment.
        /// Numeric property will be responsible of checking if the resolution is ok or not.
        /// </summary>
        public T Resolution
        {
            get => throw new Exception("Resolution is not managed into Incrementer strategy anymore.");
            set { }
        }

        public PredefinedStrategy(IEnumerable<T> increments, INotificationLock notificationLock)
        {
            Initialize(increments.Distinct(), notificationLock);
        }

        /// <summary>
        /// Determines if a resolution is compatible with increments value.
        /// If an increment value is not divisible by the resolution, the value will be rounded to the nearest resolution divisible and it will make a false related to your increment.
        /// </summary>
        public bool IsCompatibleWithResolution(T resolution)
        {
            // Checks against the choice's current available values, so the result follows any
            // later SetIncrements.
            return IsCompatibleWithResolution(resolution, _increments.AvailableValues);
        }

        public void SetIncrements(IEnumerable<T> increments)
        {
            // Validation runs before Swap, so an empty or non-numeric list throws and leaves the
            // current increments unchanged.
            var incrementsCopy = increments.Distinct().ToList();
            ValidateIncrements(incrementsCopy);

            _incrementsList.Swap(incrementsCopy);
        }

        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Disposes the list and the choice property and clears both references; the
        /// null-conditional calls make a second call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _incrementsList?.Dispose();
                _increments?.Dispose();
                _incrementsList = null;
                _increments = null;
            }
        }
        
        private void Initialize(IEnumerable<T> increments, INotificationLock notificationLock)
        {
            // Duplicates are removed before anything else; for example, [1, 10, 10, 100] leaves
            // three increments.
            var incrementsCopy = increments.Distinct().ToList();
            ValidateIncrements(incrementsCopy);
            _incrementsList = new LocalObservableList<T>(incrementsCopy, notificationLock);
            // Index 0 exists because ValidateIncrements has already rejected an empty list, and
            // that item becomes the initial selection.
            var choicePropertyValue = new ChoiceValue<T>(new LocalValueAccessor<T>(_incrementsList[0]), _incrementsList, new LocalValueAccessor<bool>(false), UnitType.None, new DebugInformation(ValueIDGeneratorSingleton.Instance.GetNext(), nameof(Initialize)) {DebugName = "IncrementsValue"}, false, notificationLock);
            _increments = new ChoiceProperty<T>(choicePropertyValue, notificationLock);
        }

        private static void ValidateIncrements(IEnumerable<T> increments)
        {
            if (increments == null)
                throw new ArgumentNullException(nameof(increments));

            // Both callers pass a materialized list, so these checks see the same items that are
            // later stored.
            if (!increments.Any())
                throw new ArgumentException("There must be at least one increment in collection of increments.");

            foreach (T increment in increments)
            {
                if (!NumericHelper.IsNumeric(increment))
                    throw new ArgumentException("All increment values has to be numeric.");
            }
        }

        private static bool IsCompatibleWithResolution(T resolution, IEnumerable<T> increments)
        {
            // Returns true only when every increment passes IsDivisibleBy with the given
            // resolution; a single failing increment makes the result false.
            return increments.All(increment => increment.IsDivisibleBy(resolution));
        }
    }
}
