// Stand-in for the native engine library EDBCWrapper (see README.md and ../../../shared/STANDIN.md).
// The engine of the CAD system is not rebuilt: this plain stand-in keeps what the C# wrappers hand it in
// a store of objects and computes its answers from that. This header is the core every area file uses.
#pragma once
#include <cstdint>
#include <map>
#include <mutex>
#include <string>
#include <vector>

#define EXPORT extern "C" __attribute__((visibility("default")))
// Every entry point takes the one global recursive mutex.
#define LOCK std::lock_guard<std::recursive_mutex> lock_(store_mutex())

// Callback shapes of stubs/CoreDotNet.
using StrCb = void (*)(const char*);
using LongVecCb = void (*)(const int64_t*, int32_t);
using DblVecCb = void (*)(const double*, int32_t);

enum Severity { Info = 0, Warn = 1, Error = 2, Fatal = 3 };

// An object of the store. A handle is an Obj*; it is never freed, a delete only marks it dead.
struct Obj {
    std::string kind;                             // "Database", "Cell", "Net", ...
    int32_t type = 0;                             // the numeric type the C# enums give it
    Obj* owner = nullptr;
    std::vector<Obj*> children;                   // in creation order, dead ones removed
    int64_t id = 0;                               // unique in the process
    bool dead = false;
    std::map<std::string, std::string> s;         // text properties
    std::map<std::string, double> d;              // number and flag properties
    std::map<std::string, Obj*> r;                // references to other objects
    std::map<std::string, std::vector<double>> v; // number lists; one whose key ends in "Ids" holds object ids,
                                                  // which clone and load point at the copies
    std::vector<Obj*> items;                      // an iterator's or collection's snapshot
    size_t pos = 0;                               // an iterator's place in items

    std::string str(const std::string& key) const { auto it = s.find(key); return it == s.end() ? "" : it->second; }
    double num(const std::string& key, double dflt = 0) const { auto it = d.find(key); return it == d.end() ? dflt : it->second; }
    Obj* ref(const std::string& key) const;       // a live referenced object or null
    std::string name() const { return str("Name"); }
};

std::recursive_mutex& store_mutex();

// Messages
void message(int severity, const std::string& text);
inline void error(const std::string& text) { message(Error, text); }
// While a Quiet lives, messages are dropped. An entry point whose C# member hands back its result without
// collecting messages takes QUIET after LOCK, so that its failure leaves nothing queued for the next call.
struct Quiet { Quiet(); ~Quiet(); };
#define QUIET Quiet quiet_

// Objects
Obj* make(const std::string& kind, Obj* owner, int32_t type = 0);
Obj* live(void* h);                                  // the object, or null for a null or dead handle
Obj* need(void* h, const char* fn);                  // live(h), else an Error message naming fn
Obj* need(void* h, const char* fn, const std::string& kind); // also checks the kind
void kill(Obj* o);                                   // unlinks from the owner and marks dead (with children)
Obj* clone(const Obj* src, Obj* owner);              // copies properties and children
// Copies several trees as one set: references between them point at the copies, and references to a key of
// kept at its value.
std::vector<Obj*> clone_all(const std::vector<const Obj*>& srcs, Obj* owner, const std::map<const Obj*, Obj*>& kept = {});
std::vector<Obj*> kids(const Obj* owner, const std::string& kind, int32_t type = -1);
Obj* find_kid(const Obj* owner, const std::string& kind, const std::string& name);
// Creates a named child after checking a live owner, a non-empty name and a name free among the siblings of
// that kind; otherwise records an Error naming fn and returns null.
Obj* create_named(void* owner, const char* fn, const std::string& kind, const char* name, int32_t type = 0);
Obj* find_by_id(Obj* root, int64_t id);              // searches root and everything under it
Obj* ancestor(Obj* o, const std::string& kind);      // o or its nearest owner of that kind
Obj* find_global(int64_t id);                        // any live object by its id
std::vector<Obj*>& databases();                      // the open databases

// Results
inline std::string cstr(const char* text) { return text ? text : ""; }
bool ends_with(const std::string& s, const std::string& end);
void ret_str(StrCb cb, const std::string& text);
void ret_longs(LongVecCb cb, const std::vector<int64_t>& values);
void ret_objs(LongVecCb cb, const std::vector<Obj*>& objs);
void ret_dbls(DblVecCb cb, const std::vector<double>& values);
// The list formats shared with stubs/CoreDotNet MarshalUtil.
std::string list_xml(const std::vector<std::string>& items);       // read by XMLStringToList
std::vector<std::string> block_list(const char* text);            // written by ToCBlockString
std::vector<Obj*> handles(void** hs, int32_t count);               // the live objects of a handle array

// Values and variables
Obj* variable_server(Obj* o);                       // the server of o's cell, else of its database
// The server o's values evaluate in: variable_server(o), else the one kept (r["Server"]) on o or the nearest
// of its owners, as a free object keeps it.
Obj* evaluation_server(Obj* o);
Obj* free_copy(Obj* src);                           // a free clone that keeps the server src evaluates in
Obj* new_value(const std::string& text, Obj* server = nullptr);
std::string value_text(void* hValue);               // text of a Value handle ("" for null)
Obj* value_server(void* hValue);
bool evaluate(const std::string& text, Obj* server, double& result, std::string* problem = nullptr);
double eval_or_zero(const std::string& text, Obj* server);
bool is_parametric(const std::string& text, Obj* server);
bool evaluate_complex(const std::string& text, Obj* server, double& re, double& im);
std::string fmt(double x);                          // shortest text that reads back as x

// Stores what a Value handle holds (its text) under key, and on an object in no cell or database the Value's
// server; the getter hands out a new Value.
void set_value(Obj* o, const std::string& key, void* hValue);
Obj* get_value(Obj* o, const std::string& key, const std::string& dflt = "0");
double value_num(Obj* o, const std::string& key);   // the stored Value evaluated in o's context

// Product properties (database, cell, layout objects, definitions): text with its base type (0 int, 1 double,
// 2 string).
void set_product_prop(Obj* o, int32_t product, int32_t attr, const std::string& text, int32_t type = 2);
bool get_product_prop(Obj* o, int32_t product, int32_t attr, std::string& text, int32_t* type = nullptr);
std::vector<int64_t> product_prop_ids(Obj* o, int32_t product);

// Cross-area: each is defined by the area file named.
Obj* layout_of_cell(Obj* cell);                                      // cell.cpp
Obj* layout_layer(Obj* layout, const std::string& name);            // layers.cpp

// An element of the stand-in's own XML files (control and definition files): tag, attributes, child elements.
struct XmlNode {
    std::string tag;
    std::map<std::string, std::string> attrs;
    std::vector<XmlNode> kids;
    std::string attr(const std::string& k, const std::string& dflt = "") const { auto it = attrs.find(k); return it == attrs.end() ? dflt : it->second; }
    bool has(const std::string& k) const { return attrs.count(k) > 0; }
};
// Reads the root element of the file; false with the problem when the file is missing or malformed.
bool read_xml_file(const std::string& path, XmlNode& root, std::string& problem);

// Save and load of a whole database
bool save_database(Obj* db, const std::string& folder);
Obj* load_database(const std::string& folder);

// Plain entry points: one line each.
#define GET_NUM(fn, T, kind_, key) EXPORT T fn(void* h) { LOCK; Obj* o = need(h, #fn, kind_); return o ? (T)o->num(key) : (T)0; }
#define SET_NUM(fn, R, T, kind_, key) EXPORT R fn(void* h, T x) { LOCK; Obj* o = need(h, #fn, kind_); if (!o) return (R)0; o->d[key] = (double)x; return (R)1; }
#define GET_STR(fn, R, kind_, key) EXPORT R fn(void* h, StrCb cb) { LOCK; Obj* o = need(h, #fn, kind_); ret_str(cb, o ? o->str(key) : ""); return (R)(o != nullptr); }
#define SET_STR(fn, R, kind_, key) EXPORT R fn(void* h, const char* x) { LOCK; Obj* o = need(h, #fn, kind_); if (!o) return (R)0; o->s[key] = cstr(x); return (R)1; }
#define GET_VAL(fn, kind_, key) EXPORT void* fn(void* h) { LOCK; Obj* o = need(h, #fn, kind_); return o ? get_value(o, key) : nullptr; }
#define SET_VAL(fn, R, kind_, key) EXPORT R fn(void* h, void* val) { LOCK; Obj* o = need(h, #fn, kind_); if (!o) return (R)0; set_value(o, key, val); return (R)1; }
#define GET_REF(fn, kind_, key) EXPORT void* fn(void* h) { LOCK; Obj* o = need(h, #fn, kind_); return o ? o->ref(key) : nullptr; }
#define SET_REF(fn, R, kind_, key) EXPORT R fn(void* h, void* x) { LOCK; Obj* o = need(h, #fn, kind_); if (!o) return (R)0; o->r[key] = live(x); return (R)1; }
#define FIND_NAMED(fn, owner_, kind_) EXPORT void* fn(void* h, const char* name) { LOCK; return find_kid(need(h, #fn, owner_), kind_, cstr(name)); }
#define DELETE_FN(fn) EXPORT void fn(void* h) { LOCK; if (Obj* o = live(h)) kill(o); }
#define IS_SAME(fn, R) EXPORT R fn(void* a, void* b) { LOCK; return need(a, #fn) && a == b; }
#define GET_PRODUCT_PROP(fn, kind_) EXPORT bool fn(void* h, int32_t product, int32_t attr, StrCb cb) { LOCK; Obj* o = need(h, #fn, kind_); std::string t; bool found = o && get_product_prop(o, product, attr, t); ret_str(cb, t); return found; }
#define SET_PRODUCT_PROP(fn, kind_) EXPORT bool fn(void* h, int32_t product, int32_t attr, const char* text) { LOCK; Obj* o = need(h, #fn, kind_); if (o) set_product_prop(o, product, attr, cstr(text)); return o != nullptr; }
#define GET_PRODUCT_PROP_IDS(fn, kind_) EXPORT bool fn(void* h, int32_t product, LongVecCb cb) { LOCK; Obj* o = need(h, #fn, kind_); ret_longs(cb, o ? product_prop_ids(o, product) : std::vector<int64_t>()); return o != nullptr; }
#define PRODUCT_PROPS(prefix, kind_) GET_PRODUCT_PROP(prefix##_GetProductProperty, kind_) SET_PRODUCT_PROP(prefix##_SetProductProperty, kind_) GET_PRODUCT_PROP_IDS(prefix##_GetProductPropertyIds, kind_)
