/*
 * Tracks a position in a sorted list of domains, so a paged query can walk the domains one at a
 * time and resume partway through. SetupActiveDomains must be called first; every other member
 * throws InvalidOperationException before then. The list and index are instance state kept across
 * calls, so every step of a walk must use the same instance. IncrementDomain moves forward,
 * CurrentDomain reads the position and gives null once past the end, and GetAllNextActiveDomains
 * jumps to a resumed domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.MapView.Api.Application.Services.Domains
{
    internal class DomainExecutionService : IDomainExecutionService
    {
        private readonly List<string> _activeDomains = new List<string>();
        private int _currentIndex;
        private bool isSetupCalled = false;

        public void SetupActiveDomains(IReadOnlyCollection<string> activeDomains)
        {
            if (activeDomains == null)
            {
                throw new ArgumentNullException(nameof(activeDomains));
            }

            // Sorting fixes the order, so a cursor naming a domain resumes at the same place; IP
            // and ACE become ACE, IP.
            var sortedDomains = activeDomains.OrderBy(d => d).ToList();

            if (sortedDomains.Count() == 0)
            {
                throw new ArgumentException("Active domains should not be empty");
            }

            // The index starts at zero, which points at the first sorted domain.
            _activeDomains.AddRange(sortedDomains);
            isSetupCalled = true;
        }

        public string CurrentDomain
        {
            get
            {
                if (!isSetupCalled)
                {
                    throw new InvalidOperationException("Setup active domains first");
                }

                // Past the end means the walk is finished; with ACE, IP, after two increments the
                // index is 2 and null is returned.
                if (_currentIndex >= _activeDomains.Count || _currentIndex < 0)
                {
                    return null;
                }
                return _activeDomains[_currentIndex];
            }
        }

        public void IncrementDomain()
        {
            if (!isSetupCalled)
            {
                throw new InvalidOperationException("Setup active domains first");
            }

            // The last valid index may still advance, to Count, which CurrentDomain then reports
            // as null; only a call after that throws.
            if (_currentIndex > _activeDomains.Count() - 1 || _currentIndex < 0)
            {
                throw new IndexOutOfRangeException($"Index {_currentIndex} is out of range");
            }
            _currentIndex++;
        }

        /// <summary>
        /// Returns the given domain and all that sort after it, and moves the position to that
        /// domain, so a run resumed from a cursor goes on from there; a domain not in the list, such
        /// as one no longer granted, gives an empty result and a position past the last domain.
        /// </summary>
        public IReadOnlyCollection<string> GetAllNextActiveDomains(string currentDomain)
        {
            if (!isSetupCalled)
            {
                throw new InvalidOperationException("Setup active domains first");
            }

            if (string.IsNullOrEmpty(currentDomain))
            {
                throw new ArgumentNullException(nameof(currentDomain));
            }

            if (!_activeDomains.Contains(currentDomain))
            {
                _currentIndex = _activeDomains.Count;
                return Array.Empty<string>();
            }

            var nextAllActiveDomains = new List<string>();

            var currentDomainIndex = _activeDomains.IndexOf(currentDomain);
            _currentIndex = currentDomainIndex;

            _activeDomains.ForEach(domain =>
            {
                var index = _activeDomains.IndexOf(domain);

                if (index >= currentDomainIndex)
                {
                    nextAllActiveDomains.Add(domain);
                }
            });            
            return nextAllActiveDomains.OrderBy(d => d).ToList();
        }
    }
}
