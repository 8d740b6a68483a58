// Stand-in for the native engine library EDBCWrapper (see README.md): material definitions
// (Definition/materialdef.cs), dielectric material models (Definition/DielectricMaterialModel.cs, DebyeModel.cs,
// MultipoleDebyeModel.cs, DjordjecvicSarkarModel.cs), thermal modifiers (Definition/MaterialPropertyThermalModifier.cs),
// dataset definitions (Definition/DatasetDef.cs) and the material control file import of Database.cs.
//
// A material is a "MaterialDef" child of its database. A property keeps its shape in d["PropRows:<id>"] and
// d["PropCols:<id>"] (1x1 simple, 3x1 one entry per component, 3x3 a tensor) and the text of each entry's Value in
// s["Prop:<id>:<row>:<col>"]. Its dielectric model is a "DielectricModel" child (type 0 Debye, 1 multipole Debye,
// 2 Djordjevic-Sarkar), its thermal modifiers "ThermalModifier" children with d["Property"] and d["Component"]
// (-1 for the whole property). Models and modifiers made by the caller have no owner; the material keeps copies of
// them and hands out copies, so the caller's finalizers never touch what the material holds.
#include "store.h"

#include <algorithm>
#include <cmath>
#include <complex>
#include <cstring>
#include <set>

// ---------------------------------------------------------------- material properties

static bool is_property(int32_t id)
{
    static const std::set<int32_t> ids = {3, 4, 5, 6, 7, 14, 34, 38, 39, 40, 42}; // MaterialPropertyId
    return ids.count(id) > 0;
}

static std::string prop_name(int32_t id)
{
    static const std::map<int32_t, std::string> names = {
        {3, "Permittivity"}, {4, "Permeability"}, {5, "Conductivity"}, {6, "DielectricLossTangent"},
        {7, "MagneticLossTangent"}, {14, "ThermalConductivity"}, {34, "MassDensity"}, {38, "SpecificHeat"},
        {39, "YoungsModulus"}, {40, "PoissonsRatio"}, {42, "ThermalExpansionCoefficient"}};
    auto it = names.find(id);
    return it == names.end() ? std::to_string(id) : it->second;
}

// What an entry that was never given holds: relative permittivity and permeability 1, all else 0.
static std::string prop_default(int32_t id) { return id == 3 || id == 4 ? "1" : "0"; }

static std::string rows_key(int32_t id) { return "PropRows:" + std::to_string(id); }
static std::string cols_key(int32_t id) { return "PropCols:" + std::to_string(id); }
static std::string entry_key(int32_t id, int r, int c) { return "Prop:" + std::to_string(id) + ":" + std::to_string(r) + ":" + std::to_string(c); }

static Obj* material(void* h, const char* fn) { return need(h, fn, "MaterialDef"); }

// The material and a valid property id, else an Error naming fn.
static Obj* material(void* h, const char* fn, int32_t id)
{
    Obj* m = material(h, fn);
    if (m && !is_property(id)) { error(std::string(fn) + ": " + std::to_string(id) + " is not a material property"); return nullptr; }
    return m;
}

static bool shape(const Obj* m, int32_t id, int& rows, int& cols)
{
    rows = (int)m->num(rows_key(id));
    cols = (int)m->num(cols_key(id));
    return rows > 0;
}

static void erase_entries(Obj* m, int32_t id)
{
    int rows, cols;
    if (!shape(m, id, rows, cols)) return;
    for (int r = 0; r < rows; ++r)
        for (int c = 0; c < cols; ++c) m->s.erase(entry_key(id, r, c));
    m->d.erase(rows_key(id));
    m->d.erase(cols_key(id));
}

// Entry k of the diagonal as the property stands: the single value, component k or tensor entry (k, k).
static std::string diagonal(const Obj* m, int32_t id, int k)
{
    int rows, cols;
    if (!shape(m, id, rows, cols)) return prop_default(id);
    return m->str(entry_key(id, rows == 1 ? 0 : k, cols == 1 ? 0 : k));
}

// Gives the property the shape rows x cols. A simple value becomes every component or the diagonal of the tensor,
// components become the diagonal; entries off the diagonal start at 0.
static void reshape(Obj* m, int32_t id, int rows, int cols)
{
    int r0, c0;
    if (shape(m, id, r0, c0) && r0 == rows && c0 == cols) return;
    std::vector<std::string> entries;
    for (int r = 0; r < rows; ++r)
        for (int c = 0; c < cols; ++c) entries.push_back(cols == 1 || r == c ? diagonal(m, id, r) : "0");
    erase_entries(m, id);
    m->d[rows_key(id)] = rows;
    m->d[cols_key(id)] = cols;
    for (int r = 0; r < rows; ++r)
        for (int c = 0; c < cols; ++c) m->s[entry_key(id, r, c)] = entries[r * cols + c];
}

static bool in_range(int index, const char* fn, const char* what)
{
    if (index >= 0 && index < 3) return true;
    error(std::string(fn) + ": the " + what + " " + std::to_string(index) + " is not 0, 1 or 2");
    return false;
}

// Sets entry (r, c) after giving the property the shape rows x cols. A tensor keeps its shape when a component is
// set: component k is its diagonal entry (k, k).
static void put(Obj* m, int32_t id, int rows, int cols, int r, int c, const std::string& text)
{
    int r0, c0;
    if (rows == 3 && cols == 1 && shape(m, id, r0, c0) && c0 == 3) { cols = 3; c = r; }
    reshape(m, id, rows, cols);
    m->s[entry_key(id, r, c)] = text;
}

static bool set_entry(Obj* m, int32_t id, int rows, int cols, int r, int c, void* pv, const char* fn)
{
    if (!m || !need(pv, fn, "Value")) return false;
    put(m, id, rows, cols, r, c, value_text(pv));
    return true;
}

// The text of entry (r, c): false, with no message, for a property that is not set; an Error naming fn for an entry
// outside the property's shape.
static bool entry(Obj* m, int32_t id, int r, int c, std::string& text, const char* fn)
{
    int rows, cols;
    if (!shape(m, id, rows, cols)) return false;
    if (r < 0 || r >= rows || c < 0 || c >= cols) {
        error(std::string(fn) + ": " + prop_name(id) + " of " + m->name() + " is " + std::to_string(rows) + "x" +
              std::to_string(cols) + ", it has no entry (" + std::to_string(r) + ", " + std::to_string(c) + ")");
        return false;
    }
    text = m->str(entry_key(id, r, c));
    return true;
}

static bool entry_num(Obj* m, int32_t id, int r, int c, double* out, const char* fn)
{
    std::string text, problem;
    double x = 0;
    bool ok = entry(m, id, r, c, text, fn);
    if (ok && !evaluate(text, variable_server(m), x, &problem)) {
        error(std::string(fn) + ": " + prop_name(id) + " of " + m->name() + " = " + text + ": " + problem);
        ok = false;
    }
    if (out) *out = x;
    return ok;
}

static bool entry_value(Obj* m, int32_t id, int r, int c, void** out, const char* fn)
{
    std::string text;
    bool ok = entry(m, id, r, c, text, fn);
    if (out) *out = ok ? new_value(text, variable_server(m)) : nullptr;
    return ok;
}

static bool is_scalar(Obj* m, int32_t id, const char* fn)
{
    int rows, cols;
    if (!shape(m, id, rows, cols) || rows == 1) return true;
    error(std::string(fn) + ": " + prop_name(id) + " of " + m->name() + " is not a simple property; give its row and column");
    return false;
}

// ---------------------------------------------------------------- material definitions

EXPORT void* EDBMaterialDef_Create(void* hdb, const char* name)
{
    LOCK;
    if (!need(hdb, "EDBMaterialDef_Create", "Database")) return nullptr;
    return create_named(hdb, "EDBMaterialDef_Create", "MaterialDef", name);
}

FIND_NAMED(EDBMaterialDef_FindByName, "Database", "MaterialDef")

EXPORT bool EDBMaterialDef_Delete(void* h) { LOCK; Obj* m = live(h); kill(m); return m != nullptr; }
// A material belongs to its database: the finalizer of a wrapper leaves it there.
EXPORT void EDBMaterialDef_Cleanup(void* h) {}
GET_STR(EDBMaterialDef_GetName, bool, "MaterialDef", "Name")
IS_SAME(EDBMaterialDef_IsSameAs, bool)

EXPORT bool EDBMaterialDef_SetProperty(void* h, int32_t id, void* pv)
{
    LOCK;
    const char* fn = "EDBMaterialDef_SetProperty";
    return set_entry(material(h, fn, id), id, 1, 1, 0, 0, pv, fn);
}

EXPORT bool EDBMaterialDef_SetAnisoProperty(void* h, int32_t id, int32_t component, void* pv)
{
    LOCK;
    const char* fn = "EDBMaterialDef_SetAnisoProperty";
    Obj* m = material(h, fn, id);
    return m && in_range(component, fn, "component") && set_entry(m, id, 3, 1, component, 0, pv, fn);
}

EXPORT bool EDBMaterialDef_SetTensorProperty(void* h, int32_t id, int32_t row, int32_t col, void* pv)
{
    LOCK;
    const char* fn = "EDBMaterialDef_SetTensorProperty";
    Obj* m = material(h, fn, id);
    return m && in_range(row, fn, "row") && in_range(col, fn, "column") && set_entry(m, id, 3, 3, row, col, pv, fn);
}

EXPORT bool EDBMaterialDef_GetProperty(void* h, int32_t id, double* out)
{
    LOCK;
    const char* fn = "EDBMaterialDef_GetProperty";
    Obj* m = material(h, fn, id);
    if (out) *out = 0;
    return m && is_scalar(m, id, fn) && entry_num(m, id, 0, 0, out, fn);
}

EXPORT bool EDBMaterialDef_GetPropertyValue(void* h, int32_t id, void** out)
{
    LOCK;
    const char* fn = "EDBMaterialDef_GetPropertyValue";
    Obj* m = material(h, fn, id);
    if (out) *out = nullptr;
    return m && is_scalar(m, id, fn) && entry_value(m, id, 0, 0, out, fn);
}

EXPORT bool EDBMaterialDef_GetDimProperty(void* h, int32_t id, int32_t row, int32_t col, double* out)
{
    LOCK;
    const char* fn = "EDBMaterialDef_GetDimProperty";
    Obj* m = material(h, fn, id);
    if (out) *out = 0;
    return m && entry_num(m, id, row, col, out, fn);
}

EXPORT bool EDBMaterialDef_GetDimPropertyValue(void* h, int32_t id, int32_t row, int32_t col, void** out)
{
    LOCK;
    const char* fn = "EDBMaterialDef_GetDimPropertyValue";
    Obj* m = material(h, fn, id);
    if (out) *out = nullptr;
    return m && entry_value(m, id, row, col, out, fn);
}

// A property that is not set has no shape: false and 0 x 0, with no message.
EXPORT bool EDBMaterialDef_GetDimensions(void* h, int32_t id, int32_t* rows, int32_t* cols)
{
    LOCK;
    Obj* m = material(h, "EDBMaterialDef_GetDimensions", id);
    int r = 0, c = 0;
    bool set = m && shape(m, id, r, c);
    if (rows) *rows = r;
    if (cols) *cols = c;
    return set;
}

static std::vector<Obj*> modifiers(Obj* m, int32_t id, int32_t component = -2)
{
    std::vector<Obj*> out;
    for (Obj* t : kids(m, "ThermalModifier"))
        if (t->num("Property") == id && (component == -2 || t->num("Component") == component)) out.push_back(t);
    return out;
}

// Removes the property and its thermal modifiers; false, with no message, when it was not set.
EXPORT bool EDBMaterialDef_RemoveProperty(void* h, int32_t id)
{
    LOCK;
    Obj* m = material(h, "EDBMaterialDef_RemoveProperty", id);
    int rows, cols;
    if (!m || !shape(m, id, rows, cols)) return false;
    erase_entries(m, id);
    for (Obj* t : modifiers(m, id)) kill(t);
    return true;
}

EXPORT bool EDBMaterialDef_GetAllProperties(void* h, LongVecCb cb)
{
    LOCK;
    Obj* m = material(h, "EDBMaterialDef_GetAllProperties");
    std::vector<int64_t> ids;
    for (int32_t id = 0; m && id < 72; ++id) {
        int rows, cols;
        if (is_property(id) && shape(m, id, rows, cols)) ids.push_back(id);
    }
    ret_longs(cb, ids);
    return m != nullptr;
}

GET_PRODUCT_PROP(EDBMaterialDef_GetProductProperty, "MaterialDef")
SET_PRODUCT_PROP(EDBMaterialDef_SetProductProperty, "MaterialDef")

// ---------------------------------------------------------------- thermal modifiers

static const char* kModifierKeys[] = {"TempRef", "C1", "C2", "TempLowerLimit", "TempUpperLimit", "LowerConstant", "UpperConstant"};

EXPORT void* EDBMaterialPropertyThermalModifier_CreateQuadraticModelThermalModifier(void* tempRef, void* c1, void* c2,
    void* tempLower, void* tempUpper, int32_t autoCalc, void* lowerConst, void* upperConst)
{
    LOCK;
    const char* fn = "EDBMaterialPropertyThermalModifier_CreateQuadraticModelThermalModifier";
    void* values[] = {tempRef, c1, c2, tempLower, tempUpper, lowerConst, upperConst};
    for (void* v : values)
        if (!need(v, fn, "Value")) return nullptr;
    double lower, upper;
    if (evaluate(value_text(tempLower), value_server(tempLower), lower) &&
        evaluate(value_text(tempUpper), value_server(tempUpper), upper) && lower >= upper) {
        error(std::string(fn) + ": the lower temperature limit " + value_text(tempLower) + " is not below the upper one " +
              value_text(tempUpper));
        return nullptr;
    }
    Obj* t = make("ThermalModifier", nullptr);
    for (int k = 0; k < 7; ++k) t->s[kModifierKeys[k]] = value_text(values[k]);
    t->d["AutoCalc"] = autoCalc != 0;
    return t;
}

EXPORT bool EDBMaterialPropertyThermalModifier_GetQuadraticModelParams(void* h, void** tempRef, void** c1, void** c2,
    void** tempLower, void** tempUpper, int32_t* autoCalc, void** lowerConst, void** upperConst)
{
    LOCK;
    Obj* t = need(h, "EDBMaterialPropertyThermalModifier_GetQuadraticModelParams", "ThermalModifier");
    void** outs[] = {tempRef, c1, c2, tempLower, tempUpper, lowerConst, upperConst};
    for (int k = 0; k < 7; ++k)
        if (outs[k]) *outs[k] = t ? get_value(t, kModifierKeys[k]) : nullptr;
    if (autoCalc) *autoCalc = t && t->num("AutoCalc");
    return t != nullptr;
}

// The quadratic in the variable Temp: 1 + C1 (Temp - TempRef) + C2 (Temp - TempRef)^2. The limits and the constant
// modifiers outside them are kept and handed back by GetQuadraticModelParams; the expression has no branch.
EXPORT void* EDBMaterialPropertyThermalModifier_GetThermalModifierExpression(void* h)
{
    LOCK;
    Obj* t = need(h, "EDBMaterialPropertyThermalModifier_GetThermalModifierExpression", "ThermalModifier");
    if (!t) return nullptr;
    std::string dt = "(Temp-(" + t->str("TempRef") + "))";
    return new_value("1+(" + t->str("C1") + ")*" + dt + "+(" + t->str("C2") + ")*" + dt + "^2", variable_server(t));
}

EXPORT void EDBMaterialPropertyThermalModifier_Cleanup(void* h)
{
    LOCK;
    if (Obj* t = live(h))
        if (!t->owner) kill(t);
}

// A modifier of the whole property (component -1) needs the property set; one of a component needs it set per
// component (3x1).
static bool set_modifier(void* h, int32_t id, bool aniso, int32_t component, void* hMod, const char* fn)
{
    Obj* m = material(h, fn, id);
    Obj* t = m ? need(hMod, fn, "ThermalModifier") : nullptr;
    if (!t || (aniso && !in_range(component, fn, "component"))) return false;
    int rows, cols;
    if (!shape(m, id, rows, cols)) { error(std::string(fn) + ": the material " + m->name() + " has no " + prop_name(id)); return false; }
    if (aniso && (rows != 3 || cols != 1)) {
        error(std::string(fn) + ": " + prop_name(id) + " of " + m->name() + " is not set per component");
        return false;
    }
    if (!aniso) component = -1;
    for (Obj* old : modifiers(m, id, component)) kill(old);
    Obj* copy = clone(t, m);
    copy->d["Property"] = id;
    copy->d["Component"] = component;
    return true;
}

static void* get_modifier(void* h, int32_t id, int32_t component, const char* fn)
{
    Obj* m = material(h, fn, id);
    for (Obj* t : modifiers(m, id, component)) return clone(t, nullptr);
    return nullptr;
}

EXPORT bool EDBMaterialDef_SetThermalModifier(void* h, int32_t id, void* hMod)
{
    LOCK;
    return set_modifier(h, id, false, -1, hMod, "EDBMaterialDef_SetThermalModifier");
}

EXPORT bool EDBMaterialDef_SetAnisotropicThermalModifier(void* h, int32_t id, int32_t component, void* hMod)
{
    LOCK;
    return set_modifier(h, id, true, component, hMod, "EDBMaterialDef_SetAnisotropicThermalModifier");
}

EXPORT void* EDBMaterialDef_GetThermalModifier(void* h, int32_t id)
{
    LOCK;
    return get_modifier(h, id, -1, "EDBMaterialDef_GetThermalModifier");
}

EXPORT void* EDBMaterialDef_GetAnisotropicThermalModifier(void* h, int32_t id, int32_t component)
{
    LOCK;
    return get_modifier(h, id, component, "EDBMaterialDef_GetAnisotropicThermalModifier");
}

// ---------------------------------------------------------------- dielectric material models

enum { Debye = 0, MultipoleDebye = 1, DjordjevicSarkar = 2 };

static Obj* model(void* h, const char* fn, int type)
{
    Obj* o = need(h, fn, "DielectricModel");
    if (o && o->type != type) { error(std::string(fn) + ": the model is of another kind"); return nullptr; }
    return o;
}

// A null handle is no model: its type is -1 and DielectricMaterialModel.Create gives null.
EXPORT int32_t EDBDielectricMatModel_GetType(void* h)
{
    LOCK;
    if (!h) return -1;
    Obj* o = need(h, "EDBDielectricMatModel_GetType", "DielectricModel");
    return o ? o->type : -1;
}

EXPORT void EDBDielectricMatModel_Cleanup(void* h)
{
    LOCK;
    if (Obj* o = live(h))
        if (!o->owner) kill(o);
}

EXPORT void* EDBMaterialDef_GetDielectricMaterialModel(void* h)
{
    LOCK;
    Obj* m = material(h, "EDBMaterialDef_GetDielectricMaterialModel");
    for (Obj* o : kids(m, "DielectricModel")) return clone(o, nullptr);
    return nullptr;
}

// A null model removes the material's model.
EXPORT bool EDBMaterialDef_SetDielectricMaterialModel(void* h, void* hModel)
{
    LOCK;
    const char* fn = "EDBMaterialDef_SetDielectricMaterialModel";
    Obj* m = material(h, fn);
    Obj* o = m && hModel ? need(hModel, fn, "DielectricModel") : nullptr;
    if (!m || (hModel && !o)) return false;
    for (Obj* old : kids(m, "DielectricModel")) kill(old);
    if (o) clone(o, m);
    return true;
}

static bool get_pair(void* h, const char* fn, const char* k1, const char* k2, double* a, double* b)
{
    Obj* o = model(h, fn, Debye);
    if (a) *a = o ? o->num(k1) : 0;
    if (b) *b = o ? o->num(k2) : 0;
    return o != nullptr;
}

static bool set_pair(void* h, const char* fn, const char* k1, const char* k2, double a, double b)
{
    Obj* o = model(h, fn, Debye);
    if (!o) return false;
    o->d[k1] = a;
    o->d[k2] = b;
    return true;
}

#define MODEL_GET(fn, T, type_, key) EXPORT T fn(void* h) { LOCK; Obj* o = model(h, #fn, type_); return o ? (T)o->num(key) : (T)0; }
#define MODEL_SET(fn, T, type_, key) EXPORT bool fn(void* h, T x) { LOCK; Obj* o = model(h, #fn, type_); if (!o) return false; o->d[key] = (double)x; return true; }

EXPORT void* EDBDebyeModel_Create() { LOCK; return make("DielectricModel", nullptr, Debye); }

EXPORT bool EDBDebyeModel_GetFrequencyRange(void* h, double* low, double* high)
{
    LOCK;
    return get_pair(h, "EDBDebyeModel_GetFrequencyRange", "LowFrequency", "HighFrequency", low, high);
}

EXPORT bool EDBDebyeModel_SetFrequencyRange(void* h, double low, double high)
{
    LOCK;
    const char* fn = "EDBDebyeModel_SetFrequencyRange";
    if (model(h, fn, Debye) && !(low > 0 && low < high)) {
        error(std::string(fn) + ": the range " + fmt(low) + " to " + fmt(high) + " Hz is not 0 < low < high");
        return false;
    }
    return set_pair(h, fn, "LowFrequency", "HighFrequency", low, high);
}

EXPORT bool EDBDebyeModel_GetRelativePermitivityAtHighLowFrequency(void* h, double* low, double* high)
{
    LOCK;
    return get_pair(h, "EDBDebyeModel_GetRelativePermitivityAtHighLowFrequency", "PermittivityLow", "PermittivityHigh", low, high);
}

EXPORT bool EDBDebyeModel_SetRelativePermitivityAtHighLowFrequency(void* h, double low, double high)
{
    LOCK;
    return set_pair(h, "EDBDebyeModel_SetRelativePermitivityAtHighLowFrequency", "PermittivityLow", "PermittivityHigh", low, high);
}

EXPORT bool EDBDebyeModel_GetLossTangentAtHighLowFrequency(void* h, double* low, double* high)
{
    LOCK;
    return get_pair(h, "EDBDebyeModel_GetLossTangentAtHighLowFrequency", "LossTangentLow", "LossTangentHigh", low, high);
}

EXPORT bool EDBDebyeModel_SetLossTangentAtHighLowFrequency(void* h, double low, double high)
{
    LOCK;
    return set_pair(h, "EDBDebyeModel_SetLossTangentAtHighLowFrequency", "LossTangentLow", "LossTangentHigh", low, high);
}

MODEL_GET(EDBDebyeModel_IsRelativePermitivityEnabledAtOpticalFrequency, bool, Debye, "UseOptical")
MODEL_SET(EDBDebyeModel_SetRelativePermitivityEnabledAtOpticalFrequency, int32_t, Debye, "UseOptical")
MODEL_GET(EDBDebyeModel_GetRelativePermitivityAtOpticalFrequency, double, Debye, "PermittivityOptical")
MODEL_SET(EDBDebyeModel_SetRelativePermitivityAtOpticalFrequency, double, Debye, "PermittivityOptical")
MODEL_GET(EDBDebyeModel_UseDCConductivity, bool, Debye, "UseDCConductivity")
MODEL_SET(EDBDebyeModel_SetUseDCConductivity, int32_t, Debye, "UseDCConductivity")
MODEL_GET(EDBDebyeModel_GetDCConductivity, double, Debye, "DCConductivity")
MODEL_SET(EDBDebyeModel_SetDCConductivity, double, Debye, "DCConductivity")

EXPORT void* EDBMultipoleDebyeModel_Create() { LOCK; return make("DielectricModel", nullptr, MultipoleDebye); }

EXPORT bool EDBMultipoleDebyeModel_GetParam(void* h, DblVecCb freqs, DblVecCb rps, DblVecCb lts)
{
    LOCK;
    Obj* o = model(h, "EDBMultipoleDebyeModel_GetParam", MultipoleDebye);
    ret_dbls(freqs, o ? o->v["Frequencies"] : std::vector<double>());
    ret_dbls(rps, o ? o->v["Permittivities"] : std::vector<double>());
    ret_dbls(lts, o ? o->v["LossTangents"] : std::vector<double>());
    return o != nullptr;
}

// The poles' frequencies are positive and rise strictly.
EXPORT bool EDBMultipoleDebyeModel_SetParam(void* h, const double* freqs, const double* rps, const double* lts, int32_t count)
{
    LOCK;
    const char* fn = "EDBMultipoleDebyeModel_SetParam";
    Obj* o = model(h, fn, MultipoleDebye);
    if (!o) return false;
    if (count <= 0 || !freqs || !rps || !lts) { error(std::string(fn) + ": no parameters"); return false; }
    for (int32_t k = 0; k < count; ++k)
        if (freqs[k] <= 0 || (k > 0 && freqs[k] <= freqs[k - 1])) {
            error(std::string(fn) + ": the frequencies are not positive and rising at " + fmt(freqs[k]) + " Hz");
            return false;
        }
    o->v["Frequencies"].assign(freqs, freqs + count);
    o->v["Permittivities"].assign(rps, rps + count);
    o->v["LossTangents"].assign(lts, lts + count);
    return true;
}

EXPORT void* EDBDjordjecvicSarkarModel_Create() { LOCK; return make("DielectricModel", nullptr, DjordjevicSarkar); }

MODEL_GET(EDBDjordjecvicSarkarModel_GetFrequency, double, DjordjevicSarkar, "Frequency")
MODEL_GET(EDBDjordjecvicSarkarModel_GetRelativePermitivityAtFrequency, double, DjordjevicSarkar, "Permittivity")
MODEL_SET(EDBDjordjecvicSarkarModel_SetRelativePermitivityAtFrequency, double, DjordjevicSarkar, "Permittivity")
MODEL_GET(EDBDjordjecvicSarkarModel_GetLossTangentAtFrequency, double, DjordjevicSarkar, "LossTangent")
MODEL_SET(EDBDjordjecvicSarkarModel_SetLossTangentAtFrequency, double, DjordjevicSarkar, "LossTangent")
MODEL_GET(EDBDjordjecvicSarkarModel_UseDCRelativePermitivity, bool, DjordjevicSarkar, "UseDCPermittivity")
MODEL_SET(EDBDjordjecvicSarkarModel_SetUseDCRelativePermitivity, int32_t, DjordjevicSarkar, "UseDCPermittivity")
MODEL_SET(EDBDjordjecvicSarkarModel_SetDCRelativePermitivity, double, DjordjevicSarkar, "DCPermittivity")
MODEL_GET(EDBDjordjecvicSarkarModel_GetDCConductivity, double, DjordjevicSarkar, "DCConductivity")
MODEL_SET(EDBDjordjecvicSarkarModel_SetDCConductivity, double, DjordjevicSarkar, "DCConductivity")

EXPORT bool EDBDjordjecvicSarkarModel_SetFrequency(void* h, double f)
{
    LOCK;
    const char* fn = "EDBDjordjecvicSarkarModel_SetFrequency";
    Obj* o = model(h, fn, DjordjevicSarkar);
    if (o && !(f > 0)) { error(std::string(fn) + ": the frequency " + fmt(f) + " Hz is not positive"); return false; }
    if (o) o->d["Frequency"] = f;
    return o != nullptr;
}

// The wideband model eps(f) = eps_inf + k log10((f2 + j f) / (f1 + j f)) - j sigma / (2 pi f eps0), with its poles
// spread from f1 = 1e4 Hz to f2 = 1e12 Hz. Fitted to the permittivity Er and loss tangent at the frequency f
// (eps = eps' - j eps'', eps'' = Er tan): k = (Er tan - sigma / (2 pi f eps0)) / -Im L, eps_inf = Er - k Re L with
// L = log10((f2 + j f) / (f1 + j f)); at DC it gives eps_inf + k log10(f2 / f1). A DC permittivity that the caller
// set and enabled is given back as it is.
EXPORT double EDBDjordjecvicSarkarModel_GetDCRelativePermitivity(void* h)
{
    LOCK;
    const char* fn = "EDBDjordjecvicSarkarModel_GetDCRelativePermitivity";
    Obj* o = model(h, fn, DjordjevicSarkar);
    if (!o) return 0;
    if (o->num("UseDCPermittivity")) return o->num("DCPermittivity");
    const double f1 = 1e4, f2 = 1e12, eps0 = 8.8541878128e-12;
    double f = o->num("Frequency"), er = o->num("Permittivity"), tan = o->num("LossTangent");
    if (!(f > 0)) { error(std::string(fn) + ": the model has no frequency to fit its DC permittivity at"); return 0; }
    std::complex<double> L = std::log(std::complex<double>(f2, f) / std::complex<double>(f1, f)) / std::log(10.0);
    double k = (er * tan - o->num("DCConductivity") / (2 * M_PI * f * eps0)) / -L.imag();
    return er - k * L.real() + k * std::log10(f2 / f1);
}

// ---------------------------------------------------------------- dataset definitions

EXPORT void* EDBDatasetDef_Create(void* hdb, const char* name)
{
    LOCK;
    // A dataset of that name that is there already is the answer.
    Obj* db = need(hdb, "EDBDatasetDef_Create", "Database");
    if (Obj* found = find_kid(db, "DatasetDef", cstr(name))) return found;
    return db ? create_named(db, "EDBDatasetDef_Create", "DatasetDef", name) : nullptr;
}

FIND_NAMED(EDBDatasetDef_FindByName, "Database", "DatasetDef")

EXPORT bool EDBDatasetDef_Delete(void* h) { LOCK; Obj* d = live(h); kill(d); return d != nullptr; }
// A dataset belongs to its database: the finalizer of a wrapper leaves it there.
EXPORT void EDBDatasetDef_Cleanup(void* h) {}
GET_STR(EDBDatasetDef_GetName, bool, "DatasetDef", "Name")

EXPORT bool EDBDatasetDef_SetName(void* h, const char* name)
{
    LOCK;
    Obj* d = need(h, "EDBDatasetDef_SetName", "DatasetDef");
    if (!d) return false;
    std::string n = cstr(name);
    Obj* other = find_kid(d->owner, "DatasetDef", n);
    if (n.empty() || (other && other != d)) { error("EDBDatasetDef_SetName: the name " + n + " is empty or taken"); return false; }
    d->s["Name"] = n;
    return true;
}

EXPORT bool EDBDatasetDef_GetData(void* h, DblVecCb xs, DblVecCb ys, int32_t* count)
{
    LOCK;
    Obj* d = need(h, "EDBDatasetDef_GetData", "DatasetDef");
    std::vector<double> x = d ? d->v["X"] : std::vector<double>(), y = d ? d->v["Y"] : std::vector<double>();
    ret_dbls(xs, x);
    ret_dbls(ys, y);
    if (count) *count = (int32_t)std::min(x.size(), y.size());
    return d != nullptr;
}

EXPORT bool EDBDatasetDef_SetData(void* h, const double* xs, const double* ys, int32_t size)
{
    LOCK;
    Obj* d = need(h, "EDBDatasetDef_SetData", "DatasetDef");
    if (!d) return false;
    if (size <= 0 || !xs || !ys) { error("EDBDatasetDef_SetData: no points"); return false; }
    d->v["X"].assign(xs, xs + size);
    d->v["Y"].assign(ys, ys + size);
    return true;
}

// Two datasets are the same when they hold the same points.
EXPORT bool EDBDatasetDef_IsSameAs(void* h, void* other)
{
    LOCK;
    Obj* a = need(h, "EDBDatasetDef_IsSameAs", "DatasetDef");
    Obj* b = a ? need(other, "EDBDatasetDef_IsSameAs", "DatasetDef") : nullptr;
    return a && b && a->v["X"] == b->v["X"] && a->v["Y"] == b->v["Y"];
}

// ---------------------------------------------------------------- material control files

namespace {

struct PropEntry {
    int32_t id;
    int rows, cols, r, c;
    std::string text;
};

bool read_index(const XmlNode& p, const char* key, int& out, std::string& problem)
{
    std::string s = p.attr(key);
    char* end = nullptr;
    long x = strtol(s.c_str(), &end, 10);
    if (s.empty() || *end || x < 0 || x > 2) { problem = std::string(key) + " " + s + " is not 0, 1 or 2"; return false; }
    out = (int)x;
    return true;
}

int32_t read_property_id(const std::string& s)
{
    for (int32_t id = 0; id < 72; ++id)
        if (is_property(id) && (prop_name(id) == s || std::to_string(id) == s)) return id;
    return -1;
}

} // namespace

// Reads the materials of the file (see the README, "Material control files") and checks all of them before it
// changes the database; without append the database's materials are replaced by those of the file, with append a
// material of the file takes the place of the one of its name and the others stay.
EXPORT bool EDB_ImportMaterialFromControlFile(void* h, const char* file, const char* schemaPath, int32_t append)
{
    LOCK;
    const char* fn = "EDB_ImportMaterialFromControlFile";
    Obj* db = need(h, fn, "Database");
    if (!db) return false;
    std::string path = cstr(file), problem;
    XmlNode root;
    auto bad = [&](const std::string& why) { error(std::string(fn) + ": " + path + ": " + why); return false; };
    if (!read_xml_file(path, root, problem)) return bad(problem);
    if (root.tag != "Materials") return bad("the root element is " + root.tag + ", not Materials");

    std::vector<std::pair<std::string, std::vector<PropEntry>>> materials;
    std::set<std::string> names;
    for (const XmlNode& mn : root.kids) {
        if (mn.tag != "Material") return bad("unexpected element " + mn.tag + " in Materials");
        std::string name = mn.attr("Name");
        if (name.empty() || !names.insert(name).second) return bad("a material name is empty or given twice: " + name);
        std::vector<PropEntry> props;
        for (const XmlNode& p : mn.kids) {
            if (p.tag != "Property") return bad("unexpected element " + p.tag + " in material " + name);
            PropEntry e{read_property_id(p.attr("Id")), 1, 1, 0, 0, p.attr("Value")};
            std::string problem;
            double x;
            if (e.id < 0) return bad("material " + name + ": " + p.attr("Id") + " is not a material property");
            if (p.has("Component")) {
                if (!read_index(p, "Component", e.r, problem)) return bad("material " + name + ": " + problem);
                e.rows = 3;
            } else if (p.has("Row") || p.has("Col")) {
                if (!read_index(p, "Row", e.r, problem) || !read_index(p, "Col", e.c, problem)) return bad("material " + name + ": " + problem);
                e.rows = e.cols = 3;
            }
            if (!evaluate(e.text, variable_server(db), x, &problem))
                return bad("material " + name + ": " + prop_name(e.id) + " = " + e.text + ": " + problem);
            props.push_back(e);
        }
        materials.push_back({name, props});
    }

    if (!append)
        for (Obj* m : kids(db, "MaterialDef")) kill(m);
    for (auto& [name, props] : materials) {
        if (Obj* old = find_kid(db, "MaterialDef", name)) kill(old);
        Obj* m = make("MaterialDef", db);
        m->s["Name"] = name;
        for (const PropEntry& e : props) {
            put(m, e.id, e.rows, e.cols, e.r, e.c, e.text);
        }
    }
    return true;
}
