/*
 * Checks that ViewManagerLocator, after both types are registered, resolves FirstManager to one
 * instance and gives that same instance on later calls. It also checks that SecondManager is built
 * with that same FirstManager passed to its constructor.
 */
using NORROLIO.Common.ViewModelManager;
using Xunit;

namespace NORROLIO.Tests
{
    public class ViewManagerLocatorTests
    {
        public class FirstManager
        {
        }

        public class SecondManager
        {
            /// <summary>
            /// This parameter lets the test see whether the locator hands over the registered
            /// FirstManager instance, rather than a new one, when it builds SecondManager.
            /// </summary>
            public SecondManager(FirstManager first)
            {
                First = first;
            }

            public FirstManager First { get; private set; }
        }

        [Fact]
        public void EachRegisteredTypeResolvesToItsOwnInstanceAndIsHandedToConstructors()
        {
            ViewManagerLocator.RegisterInstance<FirstManager>();
            ViewManagerLocator.RegisterInstance<SecondManager>();

            FirstManager first = ViewManagerLocator.ResolveViewManager<FirstManager>();
            SecondManager second = ViewManagerLocator.ResolveViewManager<SecondManager>();

            Assert.NotNull(first);
            Assert.Same(first, second.First);
            Assert.Same(first, ViewManagerLocator.ResolveViewManager<FirstManager>());
        }
    }
}
