# Builds the program and the stand-ins in stubs/, runs the tests, starts the program (README.md).
ROOT := $(CURDIR)
SHIM := $(ROOT)/stubs/shim/libeddyshim.so
APP := $(ROOT)/src/bin/Debug/net48/eddyRemoApp1.exe
UNIT := $(ROOT)/stubs/RemoteUnit/bin/Debug/net48/RemoteUnit.exe
RUNENV := MONO_IOMAP=all MONO_PATH=$(ROOT)/stubs/System.Management/bin/Debug/net48 LD_PRELOAD=$(SHIM)

# What the program needs at run time beside its own build; the tests build the rest.
stubs:
	gcc -shared -fPIC -o $(SHIM) stubs/shim/shim.c -ldl
	dotnet build stubs/System.Management

build: stubs
	dotnet build stubs/RemoteUnit
	dotnet build src

test: stubs
	$(RUNENV) dotnet test tests

start: build
	mono $(UNIT) COM3 stubs/sample_log.txt & sleep 2; $(RUNENV) mono $(APP); kill $$! 2>/dev/null || true

.PHONY: stubs build test start
