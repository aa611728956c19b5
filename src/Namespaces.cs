// The game's own namespaces that src only imports (their source is missing; nothing in them is used).

namespace RPGTalk
{
}

namespace RPGTalk.Saves
{
}

namespace RPGTalk.Localization
{
}

namespace RPGTalk.SaveDataController_Load_Save
{
}

namespace spine.Scripts
{
}
