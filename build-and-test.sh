#!/usr/bin/env bash
# Builds every part (TalraRo.sln) and runs every test class under Mono and Xvfb, one process a class:
# the classes start their own stand-in servers, and Mono's WinForms keeps one UI thread a process.
# The stand-in services must be running: stubs/start-services.sh starts them.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build TalraRo.sln -nologo -v minimal
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe
# The tests write the Mono registry and settings files: keep them in a home of their own.
test_home=$(mktemp -d)
status=0 passed=0 failed=0
for project in tests/*/; do
	name=$(basename "$project")
	for class in $(for file in $(grep -l '\[Fact\|\[Theory' "$project"*.cs); do
			grep -ohP '^namespace \K[\w.]+|public (sealed )?class \K\w+Tests\b' "$file" | awk '/\./ {ns=$0 "."; next} {print ns $0}'
		done); do
		echo "== $name $class"
		log=$(mktemp)
		# A failed test prints the seven lines after its name: its message and the start of its stack trace.
		# A class that hangs under Mono's WinForms (no summary by the time-out) names the test it hung in and runs once more;
		# the inner time-out kills a hung test process that outlives its SIGTERM 30 s later: else it held the pipe open
		# and CI waited out its 90 minutes. The outer one ends an Xvfb that never comes up.
		# Xvfb runs with -noreset: a server that resets when its last client leaves refuses connections meanwhile,
		# and under load Mono's WinForms then failed to open the display in about one start in ten.
		for try in 1 2; do
			HOME=$test_home timeout -k 30 360 xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" timeout -k 30 300 mono "$runner" "$project/bin/Debug/$name.dll" -noshadow -verbose -class "$class" 2>&1 | tee "$log" | awk '/\[FAIL\]/ {n = 8} /Total:/ || n-- > 0' || true
			summary=$(grep -oP 'Total: \d+, Errors: \d+, Failed: \d+' "$log" || true)
			[ -n "$summary" ] && break
			echo "no summary, last started: $(grep -oP '\S+(?= \[STARTING\])' "$log" | tail -1)"
		done
		total=$(echo "$summary" | grep -oP 'Total: \K\d+' || echo 0)
		bad=$(echo "$summary" | grep -oP 'Failed: \K\d+' || echo 0)
		if [ -z "$summary" ] || grep -q 'Errors: [1-9]' "$log"; then status=1; bad=$((total > 0 ? total : 1)); fi
		[ "$bad" -gt 0 ] && status=1
		passed=$((passed + total - bad)) failed=$((failed + bad))
		rm -f "$log"
	done
done
echo "$passed passed, $failed failed"
exit $status
