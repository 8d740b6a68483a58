// Stand-in for the native engine library EDBCWrapper (see README.md): cells (Cell/Cell.cs), their
// simulation setups and settings, variable servers (Utility/VariableServer.cs) and values (Utility/Value.cs).
#include "store.h"

Obj* layout_of_cell(Obj* cell)
{
    for (Obj* l : kids(cell, "Layout")) return l;
    return nullptr;
}

EXPORT void* EDBCell_Create(void* hdb, int32_t type, const char* name)
{
    LOCK;
    if (!need(hdb, "EDBCell_Create", "Database")) return nullptr;
    Obj* cell = create_named(hdb, "EDBCell_Create", "Cell", name, type);
    if (cell) make("Layout", cell);
    return cell;
}

EXPORT void* EDBCell_FindByName(void* hdb, int32_t type, const char* name)
{
    LOCK;
    Obj* c = find_kid(need(hdb, "EDBCell_FindByName", "Database"), "Cell", cstr(name));
    return c && c->type == type ? c : nullptr;
}

EXPORT void* EDBCell_FindById(void* hdb, int32_t type, int32_t id)
{
    LOCK;
    for (Obj* c : kids(need(hdb, "EDBCell_FindById", "Database"), "Cell", type))
        if (c->id == id) return c;
    return nullptr;
}

// A null, deleted or repeated handle is no cell to delete: false, with no message.
EXPORT bool EDBCell_Delete(void* h) { LOCK; Obj* c = live(h); kill(c); return c != nullptr; }
EXPORT void* EDBCell_GetVariableServer(void* h) { LOCK; Obj* c = need(h, "EDBCell_GetVariableServer", "Cell"); return c ? variable_server(c) : nullptr; }
EXPORT void* EDBCell_GetLayout(void* h, bool flattened) { LOCK; return layout_of_cell(need(h, "EDBCell_GetLayout", "Cell")); }
EXPORT void* EDBCell_GetDatabase(void* h) { LOCK; Obj* c = need(h, "EDBCell_GetDatabase", "Cell"); return c ? ancestor(c, "Database") : nullptr; }
EXPORT void* EDBLayout_GetCell(void* h) { LOCK; Obj* l = need(h, "EDBLayout_GetCell", "Layout"); return l ? ancestor(l, "Cell") : nullptr; }
EXPORT bool EDBCell_IsFootprint(void* h) { LOCK; Obj* c = need(h, "EDBCell_IsFootprint", "Cell"); return c && c->type == 1; }
GET_NUM(EDBCell_IsBlackBox, bool, "Cell", "BlackBox")
SET_NUM(EDBCell_SetBlackBox, bool, bool, "Cell", "BlackBox")
GET_NUM(EDBCell_GetSuppressPads, bool, "Cell", "SuppressPads")
SET_NUM(EDBCell_SetSuppressPads, bool, bool, "Cell", "SuppressPads")
GET_NUM(EDBCell_GetAntiPadsAlwaysOn, bool, "Cell", "AntiPadsAlwaysOn")
SET_NUM(EDBCell_SetAntiPadsAlwaysOn, bool, bool, "Cell", "AntiPadsAlwaysOn")
GET_NUM(EDBCell_IsSymFootprint, bool, "Cell", "SymFootprint")
GET_STR(EDBCell_GetName, bool, "Cell", "Name")
GET_NUM(EDBCell_GetDesignMode, int32_t, "Cell", "DesignMode")
SET_NUM(EDBCell_SetDesignMode, void, int32_t, "Cell", "DesignMode")

EXPORT bool EDBCell_SetName(void* h, const char* name)
{
    LOCK;
    Obj* c = need(h, "EDBCell_SetName", "Cell");
    if (!c) return false;
    std::string n = cstr(name);
    Obj* other = find_kid(c->owner, "Cell", n);
    if (n.empty() || (other && other != c)) { error("EDBCell_SetName: the name " + n + " is empty or taken"); return false; }
    c->s["Name"] = n;
    return true;
}

PRODUCT_PROPS(EDBCell, "Cell")

// ---------------------------------------------------------------- simulation setups

EXPORT bool EDBCell_AddSimulationSetup(void* h, const char* name, int32_t type, const char* data)
{
    LOCK;
    Obj* setup = create_named(need(h, "EDBCell_AddSimulationSetup", "Cell"), "EDBCell_AddSimulationSetup", "SimSetup", name, type);
    if (setup) setup->s["Data"] = cstr(data);
    return setup != nullptr;
}

EXPORT bool EDBCell_DeleteSimulationSetup(void* h, const char* name)
{
    LOCK;
    Obj* setup = find_kid(need(h, "EDBCell_DeleteSimulationSetup", "Cell"), "SimSetup", cstr(name));
    kill(setup);
    return setup != nullptr;
}

EXPORT void* EDBCell_BeginSimulationSetup(void* h)
{
    LOCK;
    Obj* c = need(h, "EDBCell_BeginSimulationSetup", "Cell");
    Obj* it = make("Iterator", nullptr);
    it->items = kids(c, "SimSetup");
    return it;
}

EXPORT void EDBCell_NextSimulationSetup(void* h, void* itr) { LOCK; if (Obj* it = live(itr)) ++it->pos; }

EXPORT bool EDBCell_GetSimulationSetup(void* h, void* itr, StrCb name, int32_t* type, StrCb data)
{
    LOCK;
    Obj* it = live(itr);
    if (!it || it->pos >= it->items.size()) return false;
    Obj* setup = it->items[it->pos];
    ret_str(name, setup->name());
    *type = setup->type;
    ret_str(data, setup->str("Data"));
    return true;
}

DELETE_FN(EDBCell_DeleteSimulationSetupItr)

// The named setup exists and the layout has layers and nets; otherwise a warning says what is missing.
EXPORT bool EDBCell_Validate(void* h, const char* setupName)
{
    LOCK;
    Obj* c = need(h, "EDBCell_Validate", "Cell");
    if (!c) return false;
    Obj* layout = layout_of_cell(c);
    std::string missing;
    if (!find_kid(c, "SimSetup", cstr(setupName))) missing = "the simulation setup " + cstr(setupName);
    else if (kids(kids(layout, "LayerCollection").empty() ? nullptr : kids(layout, "LayerCollection")[0], "Layer").empty()) missing = "layers";
    else if (kids(layout, "Net").empty()) missing = "nets";
    if (missing.empty()) return true;
    message(Warn, "EDBCell_Validate: the cell " + c->name() + " has no " + missing);
    return false;
}

// ---------------------------------------------------------------- HFSS extent and temperature

EXPORT bool EDBCell_GetHfssExtentInfo(void* h, bool* useRad, int32_t* extType, int32_t* orType, void** poly,
    int32_t* dielExtType, void** dielPoly, double* dielExtSize, bool* dielExtPer, bool* useUserDiel, bool* truncateAtGnd,
    double* abHor, bool* abHorPer, double* abPosZ, bool* abPosZPer, double* abNegZ, bool* abNegZPer, bool* syncAbZ,
    bool* useXY, bool* pmlVisible, void** opFreq, double* radLevel)
{
    LOCK;
    Obj* c = need(h, "EDBCell_GetHfssExtentInfo", "Cell");
    if (!c) return false;
    *useRad = c->num("Ext.UseRad", 1);
    *extType = (int32_t)c->num("Ext.Type");
    *orType = (int32_t)c->num("Ext.OpenRegionType");
    *poly = c->ref("Ext.BasePolygon");
    *dielExtType = (int32_t)c->num("Ext.DielType");
    *dielPoly = c->ref("Ext.DielBasePolygon");
    *dielExtSize = c->num("Ext.DielSize");
    *dielExtPer = c->num("Ext.DielSizePer", 1);
    *useUserDiel = c->num("Ext.UseUserDiel", 1);
    *truncateAtGnd = c->num("Ext.TruncateAtGnd", 1);
    *abHor = c->num("Ext.AbHor");
    *abHorPer = c->num("Ext.AbHorPer", 1);
    *abPosZ = c->num("Ext.AbPosZ");
    *abPosZPer = c->num("Ext.AbPosZPer", 1);
    *abNegZ = c->num("Ext.AbNegZ");
    *abNegZPer = c->num("Ext.AbNegZPer", 1);
    *syncAbZ = c->num("Ext.SyncAbZ", 1);
    *useXY = c->num("Ext.UseXY");
    *pmlVisible = c->num("Ext.PMLVisible");
    *opFreq = get_value(c, "Ext.OpFreq", "0");
    *radLevel = c->num("Ext.RadLevel", 10);
    return true;
}

EXPORT bool EDBCell_SetHfssExtentInfo(void* h, bool useRad, int32_t extType, int32_t orType, void* poly,
    int32_t dielExtType, void* dielPoly, double dielExtSize, bool dielExtPer, bool useUserDiel, bool truncateAtGnd,
    double abHor, bool abHorPer, double abPosZ, bool abPosZPer, double abNegZ, bool abNegZPer, bool syncAbZ,
    bool useXY, bool pmlVisible, void* opFreq, double radLevel)
{
    LOCK;
    Obj* c = need(h, "EDBCell_SetHfssExtentInfo", "Cell");
    if (!c) return false;
    c->d["Ext.UseRad"] = useRad;
    c->d["Ext.Type"] = extType;
    c->d["Ext.OpenRegionType"] = orType;
    c->r["Ext.BasePolygon"] = live(poly);
    c->d["Ext.DielType"] = dielExtType;
    c->r["Ext.DielBasePolygon"] = live(dielPoly);
    c->d["Ext.DielSize"] = dielExtSize;
    c->d["Ext.DielSizePer"] = dielExtPer;
    c->d["Ext.UseUserDiel"] = useUserDiel;
    c->d["Ext.TruncateAtGnd"] = truncateAtGnd;
    c->d["Ext.AbHor"] = abHor;
    c->d["Ext.AbHorPer"] = abHorPer;
    c->d["Ext.AbPosZ"] = abPosZ;
    c->d["Ext.AbPosZPer"] = abPosZPer;
    c->d["Ext.AbNegZ"] = abNegZ;
    c->d["Ext.AbNegZPer"] = abNegZPer;
    c->d["Ext.SyncAbZ"] = syncAbZ;
    c->d["Ext.UseXY"] = useXY;
    c->d["Ext.PMLVisible"] = pmlVisible;
    set_value(c, "Ext.OpFreq", opFreq);
    c->d["Ext.RadLevel"] = radLevel;
    return true;
}

EXPORT bool EDBCell_GetTemperatureSettings(void* h, bool* includeTemp, bool* enableFeedback, void** temperature)
{
    LOCK;
    Obj* c = need(h, "EDBCell_GetTemperatureSettings", "Cell");
    if (!c) return false;
    *includeTemp = c->num("Temp.Include");
    *enableFeedback = c->num("Temp.Feedback");
    *temperature = get_value(c, "Temp.Value", "22cel");
    return true;
}

EXPORT bool EDBCell_SetTemperatureSettings(void* h, bool includeTemp, bool enableFeedback, void* temperature)
{
    LOCK;
    Obj* c = need(h, "EDBCell_SetTemperatureSettings", "Cell");
    if (!c) return false;
    c->d["Temp.Include"] = includeTemp;
    c->d["Temp.Feedback"] = enableFeedback;
    set_value(c, "Temp.Value", temperature);
    return true;
}

// ---------------------------------------------------------------- values

EXPORT void* EDBValue_CreateValue(const char* text, void* server) { LOCK; return new_value(cstr(text), live(server)); }

EXPORT double EDBValue_GetDouble(void* h)
{
    LOCK;
    Obj* v = need(h, "EDBValue_GetDouble", "Value");
    if (!v) return 0;
    double x;
    std::string problem;
    if (!evaluate(v->str("Text"), v->ref("Server"), x, &problem)) error("EDBValue_GetDouble: " + v->str("Text") + ": " + problem);
    return x;
}

EXPORT bool EDBValue_GetComplex(void* h, double* re, double* im)
{
    LOCK;
    Obj* v = need(h, "EDBValue_GetComplex", "Value");
    *re = *im = 0;
    return v && evaluate_complex(v->str("Text"), v->ref("Server"), *re, *im);
}

GET_STR(EDBValue_GetText, bool, "Value", "Text")
// A Value that holds a plain number has no handle: it is not parametric.
EXPORT bool EDBValue_IsParametric(void* h) { LOCK; Obj* v = h ? need(h, "EDBValue_IsParametric", "Value") : nullptr; return v && is_parametric(v->str("Text"), v->ref("Server")); }
DELETE_FN(EDBValue_Delete)

// ---------------------------------------------------------------- variable servers

static Obj* server(void* h, const char* fn) { return need(h, fn, "VariableServer"); }

EXPORT bool EDBVariableServer_AddVariable(void* h, const char* name, void* value, int32_t isParam)
{
    LOCK;
    Obj* var = create_named(server(h, "EDBVariableServer_AddVariable"), "EDBVariableServer_AddVariable", "Variable", name);
    if (!var) return false;
    var->s["Value"] = value_text(value);
    var->d["IsParam"] = isParam != 0;
    return true;
}

EXPORT bool EDBVariableServer_AddMenuVariable(void* h, const char* name, int32_t index, void** values, int32_t count, int32_t isParam)
{
    LOCK;
    if (index < 0 || index >= count) { error("EDBVariableServer_AddMenuVariable: the index is out of range"); return false; }
    Obj* var = create_named(server(h, "EDBVariableServer_AddMenuVariable"), "EDBVariableServer_AddMenuVariable", "Variable", name);
    if (!var) return false;
    std::vector<std::string> options;
    for (int32_t k = 0; k < count; ++k) options.push_back(value_text(values[k]));
    var->s["Value"] = options[index];
    var->s["Options"] = list_xml(options);
    var->d["IsParam"] = isParam != 0;
    return true;
}

// The named variable; a missing one is an error only where a change was asked for.
static Obj* variable(void* h, const char* fn, const char* name, bool report = false)
{
    Obj* s = server(h, fn);
    Obj* var = find_kid(s, "Variable", cstr(name));
    if (s && !var && report) error(std::string(fn) + ": no variable " + cstr(name));
    return var;
}

EXPORT bool EDBVariableServer_DeleteVariable(void* h, const char* name)
{
    LOCK;
    Obj* var = variable(h, "EDBVariableServer_DeleteVariable", name, true);
    kill(var);
    return var != nullptr;
}

EXPORT bool EDBVariableServer_SetVariableValue(void* h, const char* name, void* value)
{
    LOCK;
    Obj* var = variable(h, "EDBVariableServer_SetVariableValue", name, true);
    if (var) var->s["Value"] = value_text(value);
    return var != nullptr;
}

EXPORT void* EDBVariableServer_GetVariableValue(void* h, const char* name)
{
    LOCK;
    Obj* var = variable(h, "EDBVariableServer_GetVariableValue", name);
    return var ? new_value(var->str("Value"), var->owner) : nullptr;
}

EXPORT bool EDBVariableServer_GetAllVariableNames(void* h, StrCb cb)
{
    LOCK;
    std::vector<std::string> names;
    Obj* s = server(h, "EDBVariableServer_GetAllVariableNames");
    for (Obj* var : kids(s, "Variable")) names.push_back(var->name());
    ret_str(cb, list_xml(names));
    return s != nullptr;
}

EXPORT bool EDBVariableServer_IsParameter(void* h, const char* name)
{
    LOCK;
    Obj* var = variable(h, "EDBVariableServer_IsParameter", name);
    return var && var->num("IsParam");
}

EXPORT bool EDBVariableServer_GetVariableDesc(void* h, const char* name, StrCb cb)
{
    LOCK;
    Obj* var = variable(h, "EDBVariableServer_GetVariableDesc", name);
    ret_str(cb, var ? var->str("Desc") : "");
    return var != nullptr;
}

EXPORT bool EDBVariableServer_SetVariableDesc(void* h, const char* name, const char* desc)
{
    LOCK;
    Obj* var = variable(h, "EDBVariableServer_SetVariableDesc", name, true);
    if (var) var->s["Desc"] = cstr(desc);
    return var != nullptr;
}
