/*
 * BaseEventManager is exercised through TestEventManager. Listeners are registered per event type,
 * dispatched events carry named data, TossEvent gives an event a new type, and removed listeners
 * stop running. Each listener writes one line to m_received, and the tests compare that list.
 */
using System.Collections.Generic;
using Xunit;

namespace CommonFramework.Tests
{
    public enum E_TEST_EVENT
    {
        HIT,
        HEAL,
        DIE,
    }

    public class TestEventManager : BaseEventManager<TestEventManager, E_TEST_EVENT>
    {
    }

    public class EventManagerTests : EngineTest
    {
        private readonly TestEventManager m_manager;
        private readonly List<string> m_received = new List<string>();

        public EventManagerTests()
        {
            // OnDestroy runs on the current Instance before Instance is kept, so that a test does
            // not meet listeners left by an earlier one.
            TestEventManager.Instance.OnDestroy();
            m_manager = TestEventManager.Instance;
        }

        private void OnHit(BaseEvent<E_TEST_EVENT> evt)
        {
            // The -1 default shows up when the event has no "damage" entry, as for the dispatch by
            // type alone.
            m_received.Add("hit " + evt.EventType + " " + evt.GetDataToType("damage", -1));
        }

        private void OnHeal(BaseEvent<E_TEST_EVENT> evt)
        {
            // Without a default, the int reads as 0, and a missing or non-string "by" prints as
            // nothing, which gives "heal 0 ".
            m_received.Add("heal " + evt.GetDataToType<int>("damage") + " " + evt.GetData<string>("by"));
        }

        [Fact]
        public void ListenersRunByTypeOnceEachWithTheEventData()
        {
            m_manager.AddEventListener(E_TEST_EVENT.HIT, OnHit);
            // The same handler added twice still runs only once for each dispatch.
            m_manager.AddEventListener(E_TEST_EVENT.HIT, OnHit);
            m_manager.AddEventListener(E_TEST_EVENT.HEAL, OnHeal);

            var evt = new BaseEvent<E_TEST_EVENT>(E_TEST_EVENT.HIT);
            evt.SetData("damage", 3);
            // The second value replaces the first, so the listener sees 5.
            evt.SetData("damage", 5);
            evt.SetData("by", "potion");
            m_manager.DispatchEvent(evt);
            m_manager.DispatchEvent(E_TEST_EVENT.HIT);
            // DIE has no listener, so nothing is recorded.
            m_manager.DispatchEvent(E_TEST_EVENT.DIE);
            // A value read from an event with no data, or without that name, is the default.
            m_manager.DispatchEvent(E_TEST_EVENT.HEAL);
            var heal = new BaseEvent<E_TEST_EVENT>(E_TEST_EVENT.HEAL);
            heal.SetData("by", "potion");
            m_manager.DispatchEvent(heal);

            Assert.Equal(new[] { "hit HIT 5", "hit HIT -1", "heal 0 ", "heal 0 potion" }, m_received);
        }

        [Fact]
        public void TossEventChangesTheTypeOfTheCallersEventAndKeepsItsData()
        {
            m_manager.AddEventListener(E_TEST_EVENT.HEAL, OnHeal);
            var evt = new BaseEvent<E_TEST_EVENT>(E_TEST_EVENT.HIT);
            evt.SetData("damage", 7);
            // "by" holds an int, and GetData<string> prints that as nothing.
            evt.SetData("by", 7);

            m_manager.TossEvent(E_TEST_EVENT.HEAL, evt);

            Assert.Equal(E_TEST_EVENT.HEAL, evt.EventType);
            Assert.Equal(new[] { "heal 7 " }, m_received);
        }

        [Fact]
        public void DeletedListenersNoLongerRun()
        {
            m_manager.AddEventListener(E_TEST_EVENT.HIT, OnHit);
            m_manager.AddEventListener(E_TEST_EVENT.HEAL, OnHeal);

            m_manager.DelEventListener(E_TEST_EVENT.HIT, OnHit);
            m_manager.DispatchEvent(E_TEST_EVENT.HIT);
            m_manager.DeleteAllEvent();
            m_manager.DispatchEvent(E_TEST_EVENT.HEAL);

            Assert.Empty(m_received);
        }
    }
}
