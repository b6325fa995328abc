/*
 * Runs the registry helper through a full life cycle under the current user's hive, and checks how
 * it handles missing arguments. The first test builds Root\Child\Grandchild and writes one string
 * value. It checks existence, reading and counting, then deletes parts of the tree and verifies
 * that each is gone. The second test expects null or empty input to be answered with false, null
 * or zero rather than an exception.
 */
namespace PrivoNia.Tests
{
    using Microsoft.Win32;
    using PrivoNia.Utils;
    using Xunit;

    public class RegistryTests
    {
        /// <summary>
        /// Every call in both tests that takes a hive goes to the current user's.
        /// </summary>
        private const NorvaLorTypeOfRegistryBase User = NorvaLorTypeOfRegistryBase.HKeyCurrentUser;

        [Fact]
        public void KeysAndEntriesAreCreatedCountedReadAndDeleted()
        {
            const string Root = @"Software\PrivoNiaTests";
            // Key is the node under test; deleting the whole Root tree at the end removes it and
            // Grandchild along with it.
            const string Key = Root + @"\Child";
            // The new key's name and its parent path are passed separately, so Child is created
            // before Grandchild and the value, which both go under Key.
            Assert.True(PrivoNiaModifyRegistry.CreateKeyRegister("Child", Root, User));
            Assert.True(PrivoNiaModifyRegistry.CreateKeyRegister("Grandchild", Key, User));
            Assert.True(PrivoNiaModifyRegistry.CreateRegisterEntry("Name", "Value", Key, RegistryValueKind.String, User));

            Assert.True(PrivoNiaModifyRegistry.ExistKeyRegister(Key, RegistryView.Registry32, User));
            Assert.NotNull(PrivoNiaModifyRegistry.GetKeyRegister(Key, User));
            Assert.True(PrivoNiaModifyRegistry.ExistRegisterEntry("Name", Key, User));
            Assert.False(PrivoNiaModifyRegistry.ExistRegisterEntry("Other", Key, User));
            Assert.Equal("Value", PrivoNiaModifyRegistry.ReadRegisterEntry("Name", Key, User));
            // Values and subkeys are counted apart, so the single value and the single Grandchild
            // each give 1.
            Assert.Equal(1, PrivoNiaModifyRegistry.CountRegistryKeyEntries(Key, User));
            Assert.Equal(1, PrivoNiaModifyRegistry.CountRegistrySonKeys(Key, User));

            Assert.True(PrivoNiaModifyRegistry.DeleteKeyRegister("Grandchild", Key, User));
            Assert.Equal(0, PrivoNiaModifyRegistry.CountRegistrySonKeys(Key, User));
            // Deleting a key that no longer exists answers false instead of throwing.
            Assert.False(PrivoNiaModifyRegistry.DeleteKeyRegister("Grandchild", Key, User));
            // The tree delete removes Root with everything below it, which is why Key is then
            // reported missing.
            Assert.True(PrivoNiaModifyRegistry.DeleteKeyTreeRegister("PrivoNiaTests", "Software", User));
            Assert.False(PrivoNiaModifyRegistry.ExistKeyRegister(Key, RegistryView.Registry32, User));
            Assert.Null(PrivoNiaModifyRegistry.GetKeyRegister(Key, User));
        }

        [Fact]
        public void MissingParametersAreAnsweredFalseNullOrZero()
        {
            // The shorter overloads are used here, so missing input is checked before the hive or
            // view matters.
            Assert.False(PrivoNiaModifyRegistry.ExistKeyRegister(null));
            Assert.Null(PrivoNiaModifyRegistry.GetKeyRegister(string.Empty));
            Assert.False(PrivoNiaModifyRegistry.ExistRegisterEntry(null, "Software", User));
            Assert.Null(PrivoNiaModifyRegistry.ReadRegisterEntry("Name", null, User));
            Assert.False(PrivoNiaModifyRegistry.CreateKeyRegister(null, "Software", User));
            Assert.False(PrivoNiaModifyRegistry.CreateRegisterEntry("Name", null, "Software", RegistryValueKind.String, User));
            Assert.Equal(0, PrivoNiaModifyRegistry.CountRegistryKeyEntries(null, User));
            Assert.Equal(0, PrivoNiaModifyRegistry.CountRegistrySonKeys(string.Empty, User));
            Assert.False(PrivoNiaModifyRegistry.DeleteKeyRegister(null, "Software", User));
            Assert.False(PrivoNiaModifyRegistry.DeleteKeyTreeRegister("Child", null, User));
        }
    }
}
