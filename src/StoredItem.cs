/*
 * Holds a settable Guid identifier paired with one settable string value.
 */
using System;

namespace norriVel {
    public class StoredItem {
        public Guid Id { get; set; }
        public string func { get; set; }
    }
}
