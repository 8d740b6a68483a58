// Stand-in for the native engine library EDBCWrapper (see README.md): layout objects (Cell/LayoutObj.cs,
// Cell/LayoutObj.Wrap.cs), connectables (Cell/Connectable.cs), nets (Cell/Net.cs), net classes
// (Cell/NetClass.cs), extended nets (Cell/ExtendedNet.cs), differential pairs (Cell/DifferentialPair.cs)
// and the layout's object lists (EDBLayout_BeginItem of Cell/Layout.cs).
//
// Layout objects are the children of a "Layout": kind = the family name, d["ObjType"] = the C#
// LayoutObjType number, `type` = the subtype. The lists, finds by id and deletes below go by d["ObjType"]
// alone, so the objects of every area are listed through the same entry points.
//
// Membership, kept on the member as a reference (r):
// - the net of any layout object (primitive, padstack instance, terminal, ...): r["Net"] on the object. A
//   net's "connected objects" (EDBNet_BeginItem) are the layout's objects of the type asked whose r["Net"]
//   is that net;
// - a net's net class: r["NetClass"] on the net (one class at most); its extended net: r["ExtendedNet"] on
//   the net (one at most). A class's nets are the layout's nets that refer to it, in creation order;
// - a differential pair keeps its nets as r["Positive"] and r["Negative"] on the pair.
// Iterators are unowned "Iterator" objects holding a snapshot (items) and a place (pos); objects deleted
// after the snapshot are skipped.
#include "store.h"

#include <climits>

enum LayoutObjTypeNum { OT_Net = 6, OT_NetClass = 9, OT_DifferentialPair = 11, OT_ExtendedNet = 14 };

static bool is_layout_obj(const Obj* o) { return o && o->d.count("ObjType"); }

static std::vector<Obj*> layout_objs(Obj* layout, int32_t objType)
{
    std::vector<Obj*> out;
    for (Obj* c : kids(layout, ""))
        if (is_layout_obj(c) && (int32_t)c->num("ObjType") == objType) out.push_back(c);
    return out;
}

static Obj* iterator_over(const std::vector<Obj*>& items)
{
    Obj* it = make("Iterator", nullptr);
    it->items = items;
    return it;
}

// A named layout object of that kind in a live layout.
static Obj* create_layout_obj(void* hLayout, const char* fn, const char* kind, const char* name, int32_t objType)
{
    Obj* layout = need(hLayout, fn, "Layout");
    if (!layout) return nullptr;
    Obj* o = create_named(layout, fn, kind, name);
    if (o) o->d["ObjType"] = objType;
    return o;
}

static Obj* find_layout_obj(void* hLayout, const char* fn, const char* kind, const char* name)
{
    return find_kid(need(hLayout, fn, "Layout"), kind, cstr(name));
}

// Renames o among its siblings of the same kind; an empty or taken name records an error.
static bool rename(Obj* o, const char* fn, const char* name)
{
    if (!o) return false;
    std::string n = cstr(name);
    Obj* other = find_kid(o->owner, o->kind, n);
    if (n.empty() || (other && other != o)) { error(std::string(fn) + ": the name " + n + " is empty or taken"); return false; }
    o->s["Name"] = n;
    return true;
}

// ---------------------------------------------------------------- layout lists and layout objects

EXPORT void* EDBLayout_BeginItem(void* h, int32_t type)
{
    LOCK;
    Obj* layout = need(h, "EDBLayout_BeginItem", "Layout");
    return layout ? iterator_over(layout_objs(layout, type)) : nullptr;
}

IS_SAME(EDBLayout_IsSameAs, bool)

EXPORT void* EDBLayoutObj_IteratorGetNext(void* itr, int32_t type)
{
    LOCK;
    Obj* it = live(itr);
    while (it && it->pos < it->items.size()) {
        Obj* o = it->items[it->pos++];
        if (live(o)) return o;
    }
    return nullptr;
}

EXPORT void* EDBLayoutObj_IteratorClone(void* itr, int32_t type)
{
    LOCK;
    Obj* it = live(itr);
    if (!it || it->kind != "Iterator") return nullptr;
    Obj* copy = iterator_over(it->items);
    copy->pos = it->pos;
    return copy;
}

EXPORT void EDBLayoutObj_IteratorDelete(void* itr, int32_t type)
{
    LOCK;
    Obj* it = live(itr);
    if (it && it->kind == "Iterator") kill(it);
}

EXPORT void* EDBLayoutObj_GetLayout(void* h, int32_t type)
{
    LOCK;
    Obj* o = need(h, "EDBLayoutObj_GetLayout");
    return o ? ancestor(o->owner, "Layout") : nullptr;
}

// A primitive's voids (primitives.cpp: r["Owner"]) are deleted with it.
EXPORT void EDBLayoutObj_Delete(void* h, int32_t type)
{
    LOCK;
    Obj* o = live(h);
    for (Obj* v : o ? kids(o->owner, "Primitive") : std::vector<Obj*>())
        if (v->ref("Owner") == o) kill(v);
    kill(o);
}

EXPORT bool EDBLayoutObj_GetProductProperty(void* h, int32_t lotype, int32_t product, int32_t attr, int32_t* type, StrCb cb)
{
    LOCK;
    Obj* o = need(h, "EDBLayoutObj_GetProductProperty");
    std::string text;
    bool found = o && get_product_prop(o, product, attr, text, type);
    ret_str(cb, text);
    return found;
}

EXPORT bool EDBLayoutObj_SetProductProperty(void* h, int32_t lotype, int32_t product, int32_t attr, int32_t pt,
    const char* prop, const char* defval)
{
    LOCK;
    Obj* o = need(h, "EDBLayoutObj_SetProductProperty");
    if (o) set_product_prop(o, product, attr, cstr(prop), pt);
    return o != nullptr;
}

EXPORT bool EDBLayoutObj_GetProductPropertyIds(void* h, int32_t lotype, int32_t product, LongVecCb cb)
{
    LOCK;
    Obj* o = need(h, "EDBLayoutObj_GetProductPropertyIds");
    ret_longs(cb, o ? product_prop_ids(o, product) : std::vector<int64_t>());
    return o != nullptr;
}

// ---------------------------------------------------------------- connectables

// A null handle is no object (InvalidLayoutObj), so that a find that found nothing gives a null object.
EXPORT int32_t EDBConnObj_GetType(void* h)
{
    LOCK;
    if (!h) return -1;
    Obj* o = need(h, "EDBConnObj_GetType");
    return is_layout_obj(o) ? (int32_t)o->num("ObjType") : -1;
}

static Obj* find_layout_obj_by_id(void* hLayout, const char* fn, int32_t objType, uint64_t id)
{
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* o = layout && id <= (uint64_t)INT64_MAX ? find_by_id(layout, (int64_t)id) : nullptr;
    if (!is_layout_obj(o) || (objType >= 0 && (int32_t)o->num("ObjType") != objType)) return nullptr;
    return o;
}

EXPORT void* EDBConnObj_FindByEDBUId(void* layout, uint64_t id) { LOCK; return find_layout_obj_by_id(layout, "EDBConnObj_FindByEDBUId", -1, id); }

EXPORT void* EDBConnObj_FindByEDBUIdByObjType(void* layout, int32_t type, uint64_t id)
{
    LOCK;
    if (type < 0) return nullptr;
    return find_layout_obj_by_id(layout, "EDBConnObj_FindByEDBUIdByObjType", type, id);
}

EXPORT uint64_t EDBConnObj_GetEDBUId(void* h) { LOCK; Obj* o = need(h, "EDBConnObj_GetEDBUId"); return o ? (uint64_t)o->id : 0; }

// Ids start at 1: 0 is no object's id.
EXPORT uint64_t EDBConnObj_GetInvalidId() { return 0; }

GET_REF(EDBConnObj_GetNet, "", "Net")

// A null net takes the object off its net; anything else must be a live net.
EXPORT bool EDBConnObj_SetNet(void* h, void* hNet)
{
    LOCK;
    Obj* o = need(h, "EDBConnObj_SetNet");
    if (!o) return false;
    Obj* net = hNet ? need(hNet, "EDBConnObj_SetNet", "Net") : nullptr;
    if (hNet && !net) return false;
    o->r["Net"] = net;
    return true;
}

// ---------------------------------------------------------------- nets

EXPORT void* EDBNet_Create(void* layout, const char* name) { LOCK; return create_layout_obj(layout, "EDBNet_Create", "Net", name, OT_Net); }
EXPORT void* EDBNet_FindByName(void* layout, const char* name) { LOCK; return find_layout_obj(layout, "EDBNet_FindByName", "Net", name); }
GET_STR(EDBNet_GetName, bool, "Net", "Name")
EXPORT bool EDBNet_SetName(void* h, const char* name) { LOCK; return rename(need(h, "EDBNet_SetName", "Net"), "EDBNet_SetName", name); }
GET_NUM(EDBNet_IsPowerGround, bool, "Net", "PowerGround")
SET_NUM(EDBNet_SetIsPowerGround, bool, int32_t, "Net", "PowerGround")

EXPORT void* EDBNet_BeginItem(void* h, int32_t type)
{
    LOCK;
    Obj* net = need(h, "EDBNet_BeginItem", "Net");
    if (!net) return nullptr;
    std::vector<Obj*> items;
    for (Obj* o : layout_objs(ancestor(net, "Layout"), type))
        if (o->ref("Net") == net) items.push_back(o);
    return iterator_over(items);
}

EXPORT bool EDBNet_GetNetClasses(void* h, LongVecCb cb)
{
    LOCK;
    Obj* net = need(h, "EDBNet_GetNetClasses", "Net");
    std::vector<Obj*> classes;
    if (net && net->ref("NetClass")) classes.push_back(net->ref("NetClass"));
    ret_objs(cb, classes);
    return net != nullptr;
}

GET_REF(EDBNet_GetExtendedNet, "Net", "ExtendedNet")
EXPORT void EDBNet_Cleanup(void* h) {}
IS_SAME(EDBNet_IsSameAs, bool)

// ---------------------------------------------------------------- net classes (also extended nets and pairs)

// A net class, an extended net or a differential pair.
static Obj* net_class(void* h, const char* fn)
{
    Obj* o = need(h, fn);
    if (o && o->kind != "NetClass" && o->kind != "ExtendedNet" && o->kind != "DifferentialPair") {
        error(std::string(fn) + ": the object is a " + o->kind + ", not a net class");
        return nullptr;
    }
    return o;
}

static std::vector<Obj*> class_nets(Obj* cls)
{
    std::vector<Obj*> nets;
    if (cls->kind == "DifferentialPair") {
        for (const char* key : {"Positive", "Negative"})
            if (Obj* n = cls->ref(key)) nets.push_back(n);
        return nets;
    }
    for (Obj* n : kids(ancestor(cls, "Layout"), "Net"))
        if (n->ref(cls->kind) == cls) nets.push_back(n);
    return nets;
}

static bool holds(Obj* cls, Obj* net)
{
    for (Obj* n : class_nets(cls))
        if (n == net) return true;
    return false;
}

// A live net of the class's layout.
static Obj* member_net(Obj* cls, void* hNet, const char* fn)
{
    Obj* net = need(hNet, fn, "Net");
    if (net && ancestor(net, "Layout") != ancestor(cls, "Layout")) {
        error(std::string(fn) + ": the net " + net->name() + " is in another layout");
        return nullptr;
    }
    return net;
}

// Adds the net when it is in no class of that kind yet (the key on the net is the class's kind).
static bool add_net(Obj* cls, void* hNet, const char* fn)
{
    Obj* net = cls ? member_net(cls, hNet, fn) : nullptr;
    if (!net || net->ref(cls->kind)) return false;
    net->r[cls->kind] = cls;
    return true;
}

static bool remove_net(Obj* cls, void* hNet, const char* fn)
{
    Obj* net = cls ? need(hNet, fn, "Net") : nullptr;
    if (!net || net->ref(cls->kind) != cls) return false;
    net->r.erase(cls->kind);
    return true;
}

EXPORT void* EDBNetClass_Create(void* layout, const char* name) { LOCK; return create_layout_obj(layout, "EDBNetClass_Create", "NetClass", name, OT_NetClass); }
EXPORT void* EDBNetClass_FindByName(void* layout, const char* name) { LOCK; return find_layout_obj(layout, "EDBNetClass_FindByName", "NetClass", name); }

EXPORT bool EDBNetClass_GetName(void* h, StrCb cb)
{
    LOCK;
    Obj* cls = net_class(h, "EDBNetClass_GetName");
    ret_str(cb, cls ? cls->name() : "");
    return cls != nullptr;
}

EXPORT bool EDBNetClass_SetName(void* h, const char* name) { LOCK; return rename(net_class(h, "EDBNetClass_SetName"), "EDBNetClass_SetName", name); }

EXPORT bool EDBNetClass_GetDescription(void* h, StrCb cb)
{
    LOCK;
    Obj* cls = net_class(h, "EDBNetClass_GetDescription");
    ret_str(cb, cls ? cls->str("Description") : "");
    return cls != nullptr;
}

EXPORT bool EDBNetClass_SetDescription(void* h, const char* desc)
{
    LOCK;
    Obj* cls = net_class(h, "EDBNetClass_SetDescription");
    if (cls) cls->s["Description"] = cstr(desc);
    return cls != nullptr;
}

// True when the class has nets and every one of them is a power/ground net.
EXPORT bool EDBNetClass_IsPowerGround(void* h)
{
    LOCK;
    Obj* cls = net_class(h, "EDBNetClass_IsPowerGround");
    if (!cls) return false;
    std::vector<Obj*> nets = class_nets(cls);
    for (Obj* n : nets)
        if (!n->num("PowerGround")) return false;
    return !nets.empty();
}

EXPORT void* EDBNetClass_Begin(void* h) { LOCK; Obj* cls = net_class(h, "EDBNetClass_Begin"); return cls ? iterator_over(class_nets(cls)) : nullptr; }
EXPORT bool EDBNetClass_AddNet(void* h, void* net) { LOCK; return add_net(net_class(h, "EDBNetClass_AddNet"), net, "EDBNetClass_AddNet"); }
EXPORT bool EDBNetClass_RemoveNet(void* h, void* net) { LOCK; return remove_net(net_class(h, "EDBNetClass_RemoveNet"), net, "EDBNetClass_RemoveNet"); }

EXPORT bool EDBNetClass_ContainsNet(void* h, void* hNet)
{
    LOCK;
    Obj* cls = net_class(h, "EDBNetClass_ContainsNet");
    Obj* net = cls ? need(hNet, "EDBNetClass_ContainsNet", "Net") : nullptr;
    return net && holds(cls, net);
}

IS_SAME(EDBNetClass_IsSameAs, bool)
EXPORT void EDBNetClass_Cleanup(void* h) {}

// ---------------------------------------------------------------- extended nets

EXPORT void* EDBExtendedNet_Create(void* layout, const char* name) { LOCK; return create_layout_obj(layout, "EDBExtendedNet_Create", "ExtendedNet", name, OT_ExtendedNet); }
EXPORT void* EDBExtendedNet_FindByName(void* layout, const char* name) { LOCK; return find_layout_obj(layout, "EDBExtendedNet_FindByName", "ExtendedNet", name); }
EXPORT int32_t EDBExtendedNet_AddNet(void* h, void* net) { LOCK; QUIET; return add_net(need(h, "EDBExtendedNet_AddNet", "ExtendedNet"), net, "EDBExtendedNet_AddNet"); }
EXPORT int32_t EDBExtendedNet_RemoveNet(void* h, void* net) { LOCK; QUIET; return remove_net(need(h, "EDBExtendedNet_RemoveNet", "ExtendedNet"), net, "EDBExtendedNet_RemoveNet"); }

EXPORT int32_t EDBExtendedNet_RemoveAllNets(void* h)
{
    LOCK;
    QUIET;
    Obj* ext = need(h, "EDBExtendedNet_RemoveAllNets", "ExtendedNet");
    if (!ext) return 0;
    for (Obj* n : class_nets(ext)) n->r.erase("ExtendedNet");
    return 1;
}

// ---------------------------------------------------------------- differential pairs

EXPORT void* EDBDifferentialPair_Create(void* layout, const char* name) { LOCK; return create_layout_obj(layout, "EDBDifferentialPair_Create", "DifferentialPair", name, OT_DifferentialPair); }
EXPORT void* EDBDifferentialPair_FindByName(void* layout, const char* name) { LOCK; return find_layout_obj(layout, "EDBDifferentialPair_FindByName", "DifferentialPair", name); }

// Two different live nets of the pair's layout.
EXPORT bool EDBDifferentialPair_SetDifferentialPair(void* h, void* hPos, void* hNeg)
{
    LOCK;
    const char* fn = "EDBDifferentialPair_SetDifferentialPair";
    Obj* pair = need(h, fn, "DifferentialPair");
    Obj* pos = pair ? member_net(pair, hPos, fn) : nullptr;
    Obj* neg = pos ? member_net(pair, hNeg, fn) : nullptr;
    if (!neg) return false;
    if (pos == neg) { error(std::string(fn) + ": the positive and the negative net are both " + pos->name()); return false; }
    pair->r["Positive"] = pos;
    pair->r["Negative"] = neg;
    return true;
}

GET_REF(EDBDifferentialPair_GetPositiveNet, "DifferentialPair", "Positive")
GET_REF(EDBDifferentialPair_GetNegativeNet, "DifferentialPair", "Negative")
IS_SAME(EDBDifferentialPair_IsSameAs, bool)

// The finalizer of Layout hands its handle back; the layout itself stays.
EXPORT void EDBLayout_Cleanup(void* h) {}
