// Stand-in for the native engine library EDBCWrapper (see README.md): databases (Database.cs), locale
// (Utility/Locale.cs), commands (Utility/Command.cs) and the definition iterators.
#include "store.h"

#include <algorithm>
#include <clocale>
#include <filesystem>
#include <functional>

namespace fs = std::filesystem;

static Obj*& active_database()
{
    static Obj* active = nullptr;
    return active;
}

static Obj* new_database(const std::string& folder)
{
    Obj* db = make("Database", nullptr);
    db->s["Folder"] = folder;
    databases().push_back(db);
    return db;
}

EXPORT void EDB_SetIsStandalone(int32_t standalone) { LOCK; }
EXPORT void EDB_SetActiveDatabase(void* h) { LOCK; active_database() = need(h, "EDB_SetActiveDatabase", "Database"); }
EXPORT void* EDB_GetActiveDatabase() { LOCK; return live(active_database()); }

EXPORT void* EDB_New(const char* path)
{
    LOCK;
    std::string folder = cstr(path);
    if (folder.empty()) { error("EDB_New: the path is empty"); return nullptr; }
    for (Obj* db : databases())
        if (db->str("Folder") == folder) { error("EDB_New: a database is open in " + folder); return nullptr; }
    std::error_code ec;
    fs::create_directories(folder, ec);
    if (ec) { error("EDB_New: cannot create " + folder); return nullptr; }
    return new_database(folder);
}

EXPORT void* EDB_Open(const char* path, int32_t readOnly)
{
    LOCK;
    std::string folder = cstr(path);
    Obj* db = load_database(folder);
    if (!db) return nullptr;
    db->s["Folder"] = folder;
    db->d["ReadOnly"] = readOnly != 0;
    databases().push_back(db);
    return db;
}

// No key unlocks anything on the stand-in: every pass is refused.
EXPORT void EDB_Unlock(int32_t pass) { LOCK; error("EDB_Unlock: the pass is refused"); }

EXPORT void* EDB_Find(int32_t id)
{
    LOCK;
    for (Obj* db : databases())
        if (db->id == id) return db;
    return nullptr;
}

EXPORT void* EDB_Attach(void* h) { LOCK; return need(h, "EDB_Attach", "Database"); }

EXPORT bool EDB_Delete(const char* path)
{
    LOCK;
    std::error_code ec;
    return fs::remove_all(cstr(path), ec) > 0;
}

EXPORT bool EDB_Save(void* h)
{
    LOCK;
    Obj* db = need(h, "EDB_Save", "Database");
    if (!db) return false;
    if (db->num("ReadOnly")) { error("EDB_Save: the database is read-only"); return false; }
    return save_database(db, db->str("Folder"));
}

EXPORT int32_t EDB_SaveAs(void* h, const char* path, const char* version)
{
    LOCK;
    Obj* db = need(h, "EDB_SaveAs", "Database");
    std::string folder = cstr(path);
    if (db && folder.empty()) { error("EDB_SaveAs: the path is empty"); return false; }
    if (!db || !save_database(db, folder)) return false;
    db->s["Folder"] = folder;
    return true;
}

EXPORT bool EDB_Close(void* h)
{
    LOCK;
    Obj* db = need(h, "EDB_Close", "Database");
    if (!db) return false;
    if (active_database() == db) active_database() = nullptr;
    kill(db);
    return true;
}

EXPORT void EDB_Cleanup(void* h) { LOCK; }

EXPORT void* EDB_GetVariableServer(void* h) { LOCK; Obj* db = need(h, "EDB_GetVariableServer", "Database"); return db ? variable_server(db) : nullptr; }
EXPORT void* EDB_GetDatasetManager(void* h) { LOCK; return need(h, "EDB_GetDatasetManager", "Database"); }
GET_NUM(EDB_IsReadOnly, bool, "Database", "ReadOnly")
EXPORT int32_t EDB_GetId(void* h) { LOCK; Obj* db = need(h, "EDB_GetId", "Database"); return db ? (int32_t)db->id : 0; }
IS_SAME(EDB_IsSameAs, int32_t)

EXPORT bool EDB_GetCells(void* h, int32_t type, int32_t topOnly, LongVecCb cb)
{
    LOCK;
    Obj* db = need(h, "EDB_GetCells", "Database");
    std::vector<Obj*> cells = kids(db, "Cell", type);
    if (topOnly) {
        // A top cell is one that no cell instance of another cell refers to.
        std::vector<Obj*> top;
        for (Obj* c : cells) {
            bool placed = false;
            for (Obj* other : cells)
                for (Obj* inst : kids(layout_of_cell(other), "CellInstance"))
                    if (other != c && inst->ref("ReferenceLayout") == layout_of_cell(c)) placed = true;
            if (!placed) top.push_back(c);
        }
        cells = top;
    }
    ret_objs(cb, cells);
    return db != nullptr;
}

PRODUCT_PROPS(EDB, "Database")

EXPORT void EDB_GetDirectory(void* h, StrCb cb) { LOCK; Obj* db = need(h, "EDB_GetDirectory", "Database"); ret_str(cb, db ? db->str("Folder") : ""); }

EXPORT void EDB_GetVersion(void* h, int32_t* major, int32_t* minor)
{
    LOCK;
    Obj* db = need(h, "EDB_GetVersion", "Database");
    *major = db ? 1 : 0;
    *minor = 0;
}

GET_STR(EDB_GetSource, int32_t, "Database", "Source")
SET_STR(EDB_SetSource, int32_t, "Database", "Source")
GET_STR(EDB_GetSourceVersion, int32_t, "Database", "SourceVersion")
SET_STR(EDB_SetSourceVersion, int32_t, "Database", "SourceVersion")

// The stand-in's own numbering: the database version of a release is its name as major.minor.
EXPORT int32_t EDB_GetVersionByRelease(const char* release, StrCb cb)
{
    LOCK;
    std::string r = cstr(release);
    if (r.empty()) { error("EDB_GetVersionByRelease: the release is empty"); ret_str(cb, ""); return false; }
    ret_str(cb, r.find('.') == std::string::npos ? r + ".0" : r);
    return true;
}

// The cells are copied as one set: the cells that their cell instances place come along (transitively) and
// the copies' instances place the copies. Copied into another database, the definitions of the source
// database that the set refers to (by reference, or a material by a text whose key ends in "Material") come
// along in the set, a component definition's footprint cell too; where the database already holds a
// definition of that kind and name, the copies refer to that one instead.
EXPORT bool EDB_CopyCells(void* h, void** cells, int32_t count, LongVecCb cb)
{
    LOCK;
    Obj* db = need(h, "EDB_CopyCells", "Database");
    std::vector<Obj*> set, defs;
    std::map<const Obj*, Obj*> held;
    auto add = [&](Obj* c) { if (c->kind == "Cell" && std::find(set.begin(), set.end(), c) == set.end()) set.push_back(c); };
    auto use = [&](Obj* d) {
        if (!d || !d->owner || d->owner->kind != "Database" || d->owner == db) return;
        if (d->kind == "Cell") add(d);
        else if (ends_with(d->kind, "Def") && !held.count(d) && std::find(defs.begin(), defs.end(), d) == defs.end()) {
            if (Obj* mine = find_kid(db, d->kind, d->name())) held[d] = mine;
            else defs.push_back(d);
        }
    };
    std::function<void(Obj*)> scan = [&](Obj* o) {
        for (auto& [key, target] : o->r) use(live(target));
        for (auto& [key, text] : o->s)
            if (ends_with(key, "Material")) use(find_kid(ancestor(o, "Database"), "MaterialDef", text));
        for (Obj* c : o->children) scan(c);
    };
    for (Obj* c : handles(cells, count)) add(c);
    for (size_t i = 0, j = 0; i < set.size() || j < defs.size();) {
        if (i == set.size()) { scan(defs[j++]); continue; }
        for (Obj* ci : kids(layout_of_cell(set[i]), "CellInstance"))
            if (Obj* placed = ci->ref("ReferenceLayout")) add(placed->owner);
        scan(set[i++]);
    }
    std::vector<const Obj*> srcs(set.begin(), set.end());
    srcs.insert(srcs.end(), defs.begin(), defs.end());
    std::vector<Obj*> copies = db ? clone_all(srcs, db, held) : std::vector<Obj*>();
    copies.resize(db ? set.size() : 0);
    for (Obj* copy : copies) {
        std::string base = copy->name(), name = base;
        for (int k = 1; !kids(db, "Cell").empty(); ++k) {
            bool taken = false;
            for (Obj* other : kids(db, "Cell"))
                if (other != copy && other->name() == name) taken = true;
            if (!taken) break;
            name = base + "_" + std::to_string(k);
        }
        copy->s["Name"] = name;
    }
    ret_objs(cb, copies);
    return db != nullptr;
}

// ---------------------------------------------------------------- definition iterators

static const char* definition_kind(int32_t type)
{
    static const char* kinds[] = {"PadstackDef", "ComponentDef", "BondwireDef", "MaterialDef", "DatasetDef", "PackageDef"};
    return type >= 0 && type < 6 ? kinds[type] : "";
}

EXPORT void* EDB_DefinitionObjIteratorBegin(void* h, int32_t type, int32_t subType)
{
    LOCK;
    Obj* db = need(h, "EDB_DefinitionObjIteratorBegin", "Database");
    if (!db) return nullptr;
    Obj* it = make("Iterator", nullptr);
    it->items = kids(db, definition_kind(type), subType);
    return it;
}

EXPORT void* EDB_DefinitionObjIteratorGetItem(void* h, void* itr, int32_t type, int32_t subType)
{
    LOCK;
    Obj* it = live(itr);
    while (it && it->pos < it->items.size() && it->items[it->pos]->dead) ++it->pos;
    return it && it->pos < it->items.size() ? it->items[it->pos] : nullptr;
}

EXPORT void EDB_DefinitionObjIteratorMoveNext(void* h, void* itr, int32_t type, int32_t subType)
{
    LOCK;
    if (Obj* it = live(itr)) ++it->pos;
}

EXPORT void EDB_DefinitionObjIteratorDelete(void* itr, int32_t type, int32_t subType) { LOCK; if (Obj* it = live(itr)) kill(it); }

// ---------------------------------------------------------------- locale

EXPORT void EDB_GetLocale(int32_t category, StrCb cb)
{
    LOCK;
    const char* current = setlocale(category, nullptr);
    if (!current) error("EDB_GetLocale: unknown category " + std::to_string(category));
    ret_str(cb, cstr(current));
}

EXPORT void EDB_SetLocale(int32_t category, const char* locale, StrCb cb)
{
    LOCK;
    const char* current = setlocale(category, locale);
    if (!current) error("EDB_SetLocale: cannot set the locale " + cstr(locale));
    ret_str(cb, cstr(current ? current : setlocale(category, nullptr)));
}

// Per-thread locales are not kept apart by the stand-in: it answers with the setting it was given.
EXPORT int32_t EDB_ConfigThreadLocale(int32_t enable) { LOCK; return enable ? 1 : 2; }

// ---------------------------------------------------------------- commands

EXPORT void* EDBCommand_Create() { LOCK; return make("Command", nullptr); }

EXPORT void EDBCommand_Execute(void* h, void (*exec)())
{
    {
        LOCK;
        QUIET;
        if (!need(h, "EDBCommand_Execute", "Command")) return;
    }
    if (exec) exec();
}

EXPORT void* EDBCommand_GetActiveDatabase(void* h) { LOCK; QUIET; return need(h, "EDBCommand_GetActiveDatabase", "Command") ? live(active_database()) : nullptr; }

EXPORT void* EDBCommand_GetActiveLayout(void* h)
{
    LOCK;
    QUIET;
    Obj* db = live(active_database());
    if (!need(h, "EDBCommand_GetActiveLayout", "Command") || !db) return nullptr;
    for (Obj* c : kids(db, "Cell", 0)) return layout_of_cell(c);
    return nullptr;
}
