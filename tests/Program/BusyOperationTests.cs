/*
 * Checks that BusyOperationManager counts nested busy operations and raises RaiseBusyStatus as the
 * count leaves zero and as it returns to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArmoniaProManager.DataManager;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class BusyOperationTests
    {
        [Fact]
        public void TheBusyStatusIsRaisedWhenTheFirstOperationStartsAndWhenTheLastEnds()
        {
            var busy = BusyOperationManager.Istance;
            var raised = new List<(bool, bool)>();
            EventHandler<bool> record = (s, status) => raised.Add((status, busy.DoingBusyOperation));
            // The manager is a shared singleton, so its stack is cleared first; this starts the
            // count at zero whatever earlier tests left behind.
            busy.ClearStack();
            busy.RaiseBusyStatus += record;

            busy.PushBusyOperation();
            busy.PushBusyOperation();
            Assert.True(busy.DoingBusyOperation);
            busy.PopBusyOperation();
            busy.PopBusyOperation();
            busy.RaiseBusyStatus -= record;

            // Each raised status must equal DoingBusyOperation at the moment it is raised. The
            // first raise is true, from the first push, and the last is false, from the last pop.
            Assert.All(raised, raise => Assert.Equal(raise.Item2, raise.Item1));
            Assert.Equal((true, false), (raised.First().Item1, raised.Last().Item1));
            Assert.False(busy.DoingBusyOperation);
        }
    }
}
