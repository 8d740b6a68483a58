// Stand-in for the native engine library EDBCWrapper (see README.md): package definitions
// (Definition/PackageDef.cs) and bondwire definitions (Definition/BondwireDef.cs). The heat sink of a package
// (Utility/HeatSink.cs) has no native side of its own: the package keeps its parts.
//
// Package definition: a "PackageDef" child of the database with s["Name"]; its exterior boundary is its one
// "PolygonData" child (a copy of the polygon given; the getter hands out a new copy); the Value texts
// s["Height"], s["OperatingPower"], s["MaximumPower"], s["ThermCond"], s["ThetaJC"], s["ThetaJB"]; a heat sink
// (d["HeatSink"] set) as the Value texts s["HeatSink.FinThickness"], s["HeatSink.FinSpacing"],
// s["HeatSink.FinBaseHeight"], s["HeatSink.FinHeight"] and d["HeatSink.FinOrientation"]
// (HeatSinkFinOrientation). Its unique id (FindById) is its object id.
// Bondwire definition: a "BondwireDef" child of the database, type = BondwireDefType (0 APD, 1 JEDEC 4,
// 2 JEDEC 5), s["Name"] unique among the database's bondwire definitions of every kind; an APD definition keeps
// its definition string as s["Parameters"], a JEDEC one the Value texts s["TopToDieDistance"] and (JEDEC 5)
// s["DiePadAngle"], s["LeadPadAngle"]. ApdBondwireDef.LoadDefinitionsFromFile reads the plain XML form that
// the README shows ("Bondwire definition files").
#include "geometry.h"

#include <cctype>
#include <cstring>
#include <set>

enum BondwireKind { BW_Apd = 0, BW_Jedec4 = 1, BW_Jedec5 = 2 };

// A renamed definition keeps a non-empty name that no other definition of its kind in the database has.
static bool rename_def(Obj* def, const char* fn, const char* name)
{
    if (!def) return false;
    std::string n = cstr(name);
    Obj* other = find_kid(def->owner, def->kind, n);
    if (n.empty() || (other && other != def)) { error(std::string(fn) + ": the name " + n + " is empty or taken"); return false; }
    def->s["Name"] = n;
    return true;
}

// Stores a live Value's text under key.
static bool put_value(void* h, const char* fn, const char* kind, const char* key, void* val)
{
    Obj* o = need(h, fn, kind);
    if (!o || !need(val, fn, "Value")) return false;
    set_value(o, key, val);
    return true;
}

// ---------------------------------------------------------------- package definitions

static Obj* need_pkg(void* h, const char* fn) { return need(h, fn, "PackageDef"); }

EXPORT void* EDBPackageDef_Create(void* hDb, const char* name)
{
    LOCK;
    const char* fn = "EDBPackageDef_Create";
    return need(hDb, fn, "Database") ? create_named(hDb, fn, "PackageDef", name) : nullptr;
}

FIND_NAMED(EDBPackageDef_FindByName, "Database", "PackageDef")

EXPORT void* EDBPackageDef_FindByEDBUId(void* hDb, uint64_t id)
{
    LOCK;
    for (Obj* def : kids(need(hDb, "EDBPackageDef_FindByEDBUId", "Database"), "PackageDef"))
        if ((uint64_t)def->id == id) return def;
    return nullptr;
}

EXPORT bool EDBPackageDef_Delete(void* h)
{
    LOCK;
    Obj* def = live(h);
    if (!def || def->kind != "PackageDef") return false;
    kill(def);
    return true;
}

EXPORT bool EDBPackageDef_SetName(void* h, const char* name) { LOCK; return rename_def(need_pkg(h, "EDBPackageDef_SetName"), "EDBPackageDef_SetName", name); }
GET_STR(EDBPackageDef_GetName, bool, "PackageDef", "Name")

EXPORT bool EDBPackageDef_SetExteriorBoundary(void* h, void* hPoly)
{
    LOCK;
    const char* fn = "EDBPackageDef_SetExteriorBoundary";
    Obj* def = need_pkg(h, fn);
    Obj* poly = def ? need(hPoly, fn, "PolygonData") : nullptr;
    if (!poly) return false;
    for (Obj* old : kids(def, "PolygonData")) kill(old);
    poly_copy(poly, def);
    return true;
}

// A new copy of the boundary; null when none was set.
EXPORT void* EDBPackageDef_GetExteriorBoundary(void* h)
{
    LOCK;
    Obj* def = need_pkg(h, "EDBPackageDef_GetExteriorBoundary");
    for (Obj* poly : kids(def, "PolygonData")) return poly_copy(poly);
    return nullptr;
}

#define PKG_VALUE(Name, key) \
    EXPORT bool EDBPackageDef_Set##Name(void* h, void* val) { LOCK; return put_value(h, "EDBPackageDef_Set" #Name, "PackageDef", key, val); } \
    GET_VAL(EDBPackageDef_Get##Name, "PackageDef", key)

PKG_VALUE(Height, "Height")
PKG_VALUE(OperatingPower, "OperatingPower")
PKG_VALUE(MaximumPower, "MaximumPower")
PKG_VALUE(Therm_Cond, "ThermCond")
PKG_VALUE(Theta_JC, "ThetaJC")
PKG_VALUE(Theta_JB, "ThetaJB")

static const char* kFinKeys[4] = {"HeatSink.FinThickness", "HeatSink.FinSpacing", "HeatSink.FinBaseHeight", "HeatSink.FinHeight"};

// The orientation is a HeatSinkFinOrientation (X, Y or other oriented).
EXPORT bool EDBPackageDef_SetHeatSink(void* h, void* thickness, void* spacing, void* baseHeight, void* height, int32_t orientation)
{
    LOCK;
    const char* fn = "EDBPackageDef_SetHeatSink";
    Obj* def = need_pkg(h, fn);
    if (!def) return false;
    void* vals[4] = {thickness, spacing, baseHeight, height};
    for (void* v : vals)
        if (!need(v, fn, "Value")) return false;
    if (orientation < 0 || orientation > 2) { error(std::string(fn) + ": unknown fin orientation " + std::to_string(orientation)); return false; }
    for (int i = 0; i < 4; ++i) set_value(def, kFinKeys[i], vals[i]);
    def->d["HeatSink.FinOrientation"] = orientation;
    def->d["HeatSink"] = 1;
    return true;
}

// False, without a message, when the package has no heat sink.
EXPORT bool EDBPackageDef_GetHeatSink(void* h, void** thickness, void** spacing, void** baseHeight, void** height, int32_t* orientation)
{
    LOCK;
    QUIET;
    Obj* def = need_pkg(h, "EDBPackageDef_GetHeatSink");
    if (!def || !def->num("HeatSink")) return false;
    void** outs[4] = {thickness, spacing, baseHeight, height};
    for (int i = 0; i < 4; ++i)
        if (outs[i]) *outs[i] = get_value(def, kFinKeys[i]);
    if (orientation) *orientation = (int32_t)def->num("HeatSink.FinOrientation");
    return true;
}

PRODUCT_PROPS(EDBPackageDef, "PackageDef")

EXPORT void EDBPackageDef_Cleanup(void* h) {}
IS_SAME(EDBPackageDef_IsSameAs, bool)

// ---------------------------------------------------------------- bondwire definitions

static const char* bw_kind_name(int32_t type) { return type == BW_Apd ? "APD" : type == BW_Jedec4 ? "JEDEC 4" : "JEDEC 5"; }

// A live bondwire definition of that kind, else an Error naming fn.
static Obj* need_bw(void* h, const char* fn, int32_t type)
{
    Obj* def = need(h, fn, "BondwireDef");
    if (def && def->type != type) {
        error(std::string(fn) + ": the definition " + def->name() + " is a " + bw_kind_name(def->type) + " definition, not a " + bw_kind_name(type) + " one");
        return nullptr;
    }
    return def;
}

static Obj* create_bw(void* hDb, const char* fn, const char* name, int32_t type)
{
    return need(hDb, fn, "Database") ? create_named(hDb, fn, "BondwireDef", name, type) : nullptr;
}

static Obj* find_bw(void* hDb, const char* fn, const char* name, int32_t type)
{
    Obj* def = find_kid(need(hDb, fn, "Database"), "BondwireDef", cstr(name));
    return def && def->type == type ? def : nullptr;
}

EXPORT bool EDBBondwireDef_Delete(void* h)
{
    LOCK;
    Obj* def = live(h);
    if (!def || def->kind != "BondwireDef") return false;
    kill(def);
    return true;
}

GET_STR(EDBBondwireDef_GetName, bool, "BondwireDef", "Name")
EXPORT void EDBBondwireDef_Cleanup(void* h) {}
IS_SAME(EDBBondwireDef_IsSameAs, bool)

EXPORT void* EDBApdBondwireDef_Create(void* hDb, const char* name) { LOCK; return create_bw(hDb, "EDBApdBondwireDef_Create", name, BW_Apd); }
EXPORT void* EDBApdBondwireDef_FindByName(void* hDb, const char* name) { LOCK; return find_bw(hDb, "EDBApdBondwireDef_FindByName", name, BW_Apd); }

EXPORT bool EDBApdBondwireDef_GetParameters(void* h, StrCb cb)
{
    LOCK;
    Obj* def = need_bw(h, "EDBApdBondwireDef_GetParameters", BW_Apd);
    ret_str(cb, def ? def->str("Parameters") : "");
    return def != nullptr;
}

EXPORT bool EDBApdBondwireDef_SetParameters(void* h, const char* text)
{
    LOCK;
    Obj* def = need_bw(h, "EDBApdBondwireDef_SetParameters", BW_Apd);
    if (def) def->s["Parameters"] = cstr(text);
    return def != nullptr;
}

EXPORT void* EDBJedec4BondwireDef_Create(void* hDb, const char* name) { LOCK; return create_bw(hDb, "EDBJedec4BondwireDef_Create", name, BW_Jedec4); }
EXPORT void* EDBJedec4BondwireDef_FindByName(void* hDb, const char* name) { LOCK; return find_bw(hDb, "EDBJedec4BondwireDef_FindByName", name, BW_Jedec4); }

EXPORT void* EDBJedec4BondwireDef_GetParameters(void* h)
{
    LOCK;
    Obj* def = need_bw(h, "EDBJedec4BondwireDef_GetParameters", BW_Jedec4);
    return def ? get_value(def, "TopToDieDistance") : nullptr;
}

EXPORT bool EDBJedec4BondwireDef_SetParameters(void* h, void* ttd)
{
    LOCK;
    const char* fn = "EDBJedec4BondwireDef_SetParameters";
    Obj* def = need_bw(h, fn, BW_Jedec4);
    if (!def || !need(ttd, fn, "Value")) return false;
    set_value(def, "TopToDieDistance", ttd);
    return true;
}

EXPORT void* EDBJedec5BondwireDef_Create(void* hDb, const char* name) { LOCK; return create_bw(hDb, "EDBJedec5BondwireDef_Create", name, BW_Jedec5); }
EXPORT void* EDBJedec5BondwireDef_FindByName(void* hDb, const char* name) { LOCK; return find_bw(hDb, "EDBJedec5BondwireDef_FindByName", name, BW_Jedec5); }

static const char* kJedec5Keys[3] = {"TopToDieDistance", "DiePadAngle", "LeadPadAngle"};

EXPORT bool EDBJedec5BondwireDef_GetParameters(void* h, void** ttd, void** dpa, void** lpa)
{
    LOCK;
    Obj* def = need_bw(h, "EDBJedec5BondwireDef_GetParameters", BW_Jedec5);
    void** outs[3] = {ttd, dpa, lpa};
    for (int i = 0; i < 3; ++i)
        if (outs[i]) *outs[i] = def ? get_value(def, kJedec5Keys[i]) : nullptr;
    return def != nullptr;
}

EXPORT bool EDBJedec5BondwireDef_SetParameters(void* h, void* ttd, void* dpa, void* lpa)
{
    LOCK;
    const char* fn = "EDBJedec5BondwireDef_SetParameters";
    Obj* def = need_bw(h, fn, BW_Jedec5);
    if (!def) return false;
    void* vals[3] = {ttd, dpa, lpa};
    for (void* v : vals)
        if (!need(v, fn, "Value")) return false;
    for (int i = 0; i < 3; ++i) set_value(def, kJedec5Keys[i], vals[i]);
    return true;
}

// ---------------------------------------------------------------- bondwire definition files

// Reads the APD definitions of the file (see the README, "Bondwire definition files") and checks all of them
// before it changes the database: a definition of a name that an APD definition of the database has gives
// it the file's definition string; the others are created.
EXPORT int32_t EDBApdBondwireDef_LoadDefinitionsFromFile(void* hDb, const char* file)
{
    LOCK;
    const char* fn = "EDBApdBondwireDef_LoadDefinitionsFromFile";
    Obj* db = need(hDb, fn, "Database");
    if (!db) return false;
    std::string path = cstr(file), problem;
    XmlNode root;
    auto bad = [&](const std::string& why) { error(std::string(fn) + ": " + path + ": " + why); return false; };
    if (!read_xml_file(path, root, problem)) return bad(problem);
    if (root.tag != "BondwireDefinitions") return bad("the root element is " + root.tag + ", not BondwireDefinitions");

    std::vector<std::pair<std::string, std::string>> defs;
    std::set<std::string> names;
    for (const XmlNode& n : root.kids) {
        if (n.tag != "ApdBondwireDef") return bad("unexpected element " + n.tag + " in BondwireDefinitions");
        std::string name = n.attr("Name");
        if (name.empty() || !names.insert(name).second) return bad("a definition name is empty or given twice: " + name);
        Obj* old = find_kid(db, "BondwireDef", name);
        if (old && old->type != BW_Apd) return bad("the name " + name + " is taken by a " + bw_kind_name(old->type) + " definition");
        defs.push_back({name, n.attr("Parameters")});
    }
    for (auto& [name, params] : defs) {
        Obj* def = find_kid(db, "BondwireDef", name);
        if (!def) {
            def = make("BondwireDef", db, BW_Apd);
            def->s["Name"] = name;
        }
        def->s["Parameters"] = params;
    }
    return true;
}
